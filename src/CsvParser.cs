/*
 * Reads CSV files from the Resources folder under Application.dataPath and turns them into
 * parameter objects. Every parser loads the whole file as UTF-8 text, splits each line on commas
 * and looks for exact, case-sensitive keyword cells, with the value normally in the next cell.
 * Keys that are not found leave their defaults. Numbers go through float.Parse, so a cell that is
 * not a number in the current culture throws FormatException. Two parsers switch to row data after
 * a "table" cell until a row holding "tableend".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class CsvParser
{
    /// <summary>
    /// The using declaration closes the reader when the method returns, after the full text has
    /// been read.
    /// </summary>
    public static string CsvLoad(string fileName)
    {
        using StreamReader streamReader = new StreamReader(Application.dataPath + "/Resources/" + fileName + ".csv", Encoding.UTF8);
        return streamReader.ReadToEnd();
    }
    public static PointKineticsParam CsvParseToPointKineticsParam(string fileName)
    {
        var dt = 0.0f;
        var beta = new List<float>();
        var smallLambda = new List<float>();
        var largeLambda = 0.0f;
        TextReader stringReader = new StringReader(CsvLoad(fileName));
        // Peek returns -1 only at the end of the text, so the loop reads each line in turn until
        // none are left.
        while (stringReader.Peek() != -1)
        {
            var data = stringReader.ReadLine().Split(',');
            for (int i = 0; i < data.Length; i++)
            {
                // Each break below ends the scan of this row after its first key, so only one key
                // per line counts.
                if (String.Compare(data[i], "dt") == 0)
                {
                    dt = float.Parse(data[i + 1]);
                    break;
                }
                if (String.Compare(data[i], "beta") == 0)
                {
                    // Takes every non-empty cell after the first column, wherever the key sits,
                    // e.g. "beta,0.1,0.2,," gives [0.1, 0.2].
                    for (int j = 1; j < data.Length; j++)
                    {
                        if (data[j] != "")
                        {
                            beta.Add(float.Parse(data[j]));
                        }
                    }
                    break;
                }
                if (String.Compare(data[i], "smalllambda") == 0)
                {
                    for (int j = 1; j < data.Length; j++)
                    {
                        if (data[j] != "")
                        {
                            smallLambda.Add(float.Parse(data[j]));
                        }
                    }
                    break;
                }
                if (String.Compare(data[i], "largelambda") == 0)
                {
                    largeLambda = float.Parse(data[i + 1]);
                    break;
                }
            }
        }
        // beta and smallLambda are passed in the order their values appear in the file.
        return new PointKineticsParam(dt, beta, smallLambda, largeLambda);
    }
    /// <summary>
    /// Returns a tuple; each field keeps its start value if its key is missing.
    /// </summary>
    public static (float neutronCount, float excessReactivity, SourceStatus sourceStatus, RhoIndicationType rhoIndicationType, PeriodIndicationType periodIndicationType) CsvParseToInitParam(string fileName)
    {
        float neutronCount = 0f;
        float excessReactivity = 0f;
        SourceStatus sourceStatus = SourceStatus.Store;
        RhoIndicationType rhoIndicationType = RhoIndicationType.Float;
        PeriodIndicationType periodIndicationType = PeriodIndicationType.Float;
        TextReader stringReader = new StringReader(CsvLoad(fileName));
        while (stringReader.Peek() != -1)
        {
            var data = stringReader.ReadLine().Split(',');
            for (var i = 0; i < data.Length; i++)
            {
                if (String.Compare(data[i], "neutroncount") == 0)
                {
                    neutronCount = float.Parse(data[i + 1]);
                    break;
                }
                if (String.Compare(data[i], "excessreactivity") == 0)
                {
                    excessReactivity = float.Parse(data[i + 1]);
                    break;
                }
                if (String.Compare(data[i], "sourcestatus") == 0)
                {
                    // Enum names match case-insensitively; an unknown name resets to Store and
                    // moves to the next cell. After a successful parse there is no break, so the
                    // scan of the row goes on.
                    try
                    {
                        sourceStatus = (SourceStatus)Enum.Parse(typeof(SourceStatus), data[i + 1], true);
                    }
                    catch (ArgumentException e)
                    {
                        sourceStatus = SourceStatus.Store;
                        continue;
                    }
                }
                if (String.Compare(data[i], "rhoindicationtype") == 0)
                {
                    try
                    {
                        rhoIndicationType = (RhoIndicationType)Enum.Parse(typeof(RhoIndicationType), data[i + 1], true);
                    }
                    catch (ArgumentException e)
                    {
                        rhoIndicationType = RhoIndicationType.Float;
                        continue;
                    }
                }
                if (String.Compare(data[i], "periodindicationtype") == 0)
                {
                    try
                    {
                        periodIndicationType = (PeriodIndicationType)Enum.Parse(typeof(PeriodIndicationType), data[i + 1], true);
                    }
                    catch (ArgumentException e)
                    {
                        // Unlike the two cases above, a failed parse keeps the previous value.
                        continue;
                    }
                }
            }
        }
        return (neutronCount, excessReactivity, sourceStatus, rhoIndicationType, periodIndicationType);
    }
    public static List<ControlParam> CsvParseToControlParam(string fileName)
    {
        var controlParams = new List<ControlParam>();
        TextReader stringReader = new StringReader(CsvLoad(fileName));
        // False while outside a table; a "table" cell sets it and a "tableend" cell clears it, so
        // several tables in one file are appended in order.
        var dataFlg = false;
        while (stringReader.Peek() != -1)
        {
            var data = stringReader.ReadLine().Split(',');
            if (!dataFlg)
            {
                for (var i = 0; i < data.Length; i++)
                {
                    if (String.Compare(data[i], "table") == 0)
                    {
                        dataFlg = true;
                        break;
                    }
                }
                // The row holding "table" is skipped, so data starts on the next line.
                continue;
            }
            for (var i = 0; i < data.Length; i++)
            {
                if (String.Compare(data[i], "tableend") == 0)
                {
                    dataFlg = false;
                    break;
                }
            }
            // Table rows read x from column 0 and y from column 1; extra columns are ignored and
            // the "tableend" row adds nothing. E.g. rows 0,1.5 and 10,2.0 give two entries.
            if (dataFlg)
            {
                controlParams.Add(new ControlParam(float.Parse(data[0]), float.Parse(data[1])));
            }
        }
        return controlParams;
    }
    /// <summary>
    /// Parses every line as numbers with no keywords; any non-numeric, non-empty cell throws.
    /// </summary>
    public static List<float[]> CsvParseToFloatParam(string fileName)
    {
        var floatParam = new List<float[]>();
        TextReader stringReader = new StringReader(CsvLoad(fileName));
        while (stringReader.Peek() != -1)
        {
            var data = stringReader.ReadLine().Split(',');
            // The array keeps one slot per cell, so empty cells stay 0, e.g. "1,,3" gives [1, 0,
            // 3].
            var rowData = new float[data.Length];
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] != "")
                {
                    rowData[i] = float.Parse(data[i]);
                }
            }
            floatParam.Add(rowData);
        }
        return floatParam;
    }
    public static CsvDataSet CsvParseToCsvDataSet(string fileName)
    {
        var dataSet = new CsvDataSet();
        TextReader stringReader = new StringReader(CsvLoad(fileName));
        bool dataFlg = false;
        while (stringReader.Peek() != -1)
        {
            var data = stringReader.ReadLine().Split(',');
            if (!dataFlg)
            {
                for (var i = 0; i < data.Length; i++)
                {
                    if (String.Compare(data[i], "label") == 0)
                    {
                        // The category comes from the cell two past "label"; a missing cell or an
                        // unknown name gives RodCategory.Default instead of failing.
                        dataSet.Name = data[i + 1];
                        try
                        {
                            dataSet.RodCategory = (RodCategory)Enum.Parse(typeof(RodCategory), data[i + 2], true);
                        }
                        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
                        {
                            dataSet.RodCategory = RodCategory.Default;
                        }
                        break;
                    }
                    if (String.Compare(data[i], "unit") == 0)
                    {
                        // Needs two cells after "unit"; fewer throws IndexOutOfRangeException,
                        // which is not caught here.
                        dataSet.XUnit = data[i + 1];
                        dataSet.YUnit = data[i + 2];
                        break;
                    }
                    // initx, speed and table have no break, so one header row can hold several of
                    // them.
                    if (String.Compare(data[i], "initx") == 0)
                    {
                        dataSet.InitXParam = float.Parse(data[i + 1]);
                    }
                    if(String.Compare(data[i],"speed") == 0)
                    {
                        dataSet.Speed = float.Parse(data[i + 1]);
                    }
                    if (String.Compare(data[i], "table") == 0)
                    {
                        // Rows after this one are read as table data; the rest of this row is
                        // still scanned.
                        dataFlg = true;
                    }
                }
                continue;
            }
            for (var i = 0; i < data.Length; i++)
            {
                if (String.Compare(data[i], "tableend") == 0)
                {
                    dataFlg = false;
                    break;
                }
            }
            if (dataFlg)
            {
                dataSet.DataTable.Add(new ControlParam(float.Parse(data[0]), float.Parse(data[1])));
            }
        }
        return dataSet;
    }
}
