/*
 * Holds a table of (XParam, YParam) points loaded from a CSV and answers lookups in either
 * direction by linear interpolation. SetUp fills ControlParams first. CalcYParam and CalcXParam
 * then return the value of a point within 1E-08 of the query, or interpolate between its nearest
 * neighbours below and above. The Min and Max methods give the table's range so callers can keep
 * queries inside it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class ControlParamDriver
{
	public List<ControlParam> ControlParams { get; set; } = new List<ControlParam>();

	public virtual void SetUp(string fileName)
	{
		try 
		{  
			// If parsing throws NullReferenceException, the error is logged and ControlParams
			// keeps the list it had, which starts out empty.
			this.ControlParams = CsvParser.CsvParseToControlParam(fileName);
		}
		catch(NullReferenceException) 
		{
			Debug.LogError(fileName + "は存在しないか、ファイルの中身が空または異なる形式です");
		}

	}

	public virtual float CalcYParam(float xParam)
	{
		// Logs an error when no point lies at or above the query, or none lies at or below it.
		if (!this.ControlParams.Any(x => x.XParam >= xParam) || !this.ControlParams.Any(x => x.XParam <= xParam))
		{
			Debug.LogError("引数の第一変数はデータの範囲を超えています");
		}
		if (this.ControlParams.Any(x => Mathf.Abs(x.XParam - xParam) <= 1E-08))
		{
			return this.ControlParams.Where(x => Mathf.Abs(x.XParam - xParam) <= 1E-08).ToList()[0].YParam;
		}
		// The neighbours are the largest XParam below and the smallest above the query, so the
		// table needs no sorted order. For example, points (0,0) and (2,10) with xParam 0.5 give
		// 10/2*0.5+0 = 2.5.
		var lowControlParam = this.ControlParams.Where(x => x.XParam < xParam).OrderByDescending(x => x.XParam).ToList()[0];
		var highControlParam = this.ControlParams.Where(x => x.XParam > xParam).OrderBy(x => x.XParam).ToList()[0];
		return (highControlParam.YParam - lowControlParam.YParam) / (highControlParam.XParam - lowControlParam.XParam) * (xParam - lowControlParam.XParam) + lowControlParam.YParam;
	}	

	public virtual float CalcXParam(float yParam)
	{
		if (!this.ControlParams.Any(x => x.YParam >= yParam) || !this.ControlParams.Any(x => x.YParam <= yParam))
		{
			Debug.LogError("引数の第一変数はデータの範囲を超えています");
		}
		if (this.ControlParams.Any(x => Mathf.Abs(x.YParam - yParam) <= 1E-08))
		{
			return this.ControlParams.Where(x => Mathf.Abs(x.YParam - yParam) <= 1E-08).ToList()[0].XParam;
		}
		// Same as CalcYParam with the axes swapped: neighbours are chosen by YParam, and the slope
		// is XParam change per YParam change.
		var lowControlParam = this.ControlParams.Where(x => x.YParam < yParam).OrderByDescending(x => x.YParam).ToList()[0];
		var highControlParam = this.ControlParams.Where(x => x.YParam > yParam).OrderBy(x => x.YParam).ToList()[0];
		return (highControlParam.XParam - lowControlParam.XParam) / (highControlParam.YParam - lowControlParam.YParam) * (yParam - lowControlParam.YParam) + lowControlParam.XParam;
	}

	public virtual float MaxXParam()
	{
		return this.ControlParams.Select(x=>x.XParam).Max();
	}

	public virtual float MinXParam()
	{
		return this.ControlParams.Select(x => x.XParam).Min();
	}

	public virtual float MaxYParam()
	{
		return this.ControlParams.Select(x => x.YParam).Max();
	}

	public virtual float MinYParam()
	{
		return this.ControlParams.Select(x => x.YParam).Min();
	}

}
