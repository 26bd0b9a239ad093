/*
 * Collects one OutputData per simulation step. On request it writes them to a new CSV under the
 * Resources folder, named after the current local time, with a header naming the value column.
 * OutputData is a read-only record of time, rod position and one computed value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;


/// <summary>
/// データの出力
/// 中性子束分布、出力分布 一時間ステップごと
/// ファイルに変数名,数値,ステップを記載する 
/// </summary>
public class SimulatorOutput : MonoBehaviour
{
    public List<OutputData> OutputDatas { get; set; } = new List<OutputData>();


    public void OutputData(string paramName)
    {
        // With no recorded steps, nothing is written and an error is logged.
        if (OutputDatas.Count == 0)
        {
            Debug.LogError("プロット中のみ出力が行われます");
            return;
        }
        var now = System.DateTime.Now;
        // The date and time parts are joined without padding or separators.
        string name = "output" + now.Year + "_" + now.Month + now.Day + "_" + now.Hour + now.Minute + now.Second;
        // Passing false overwrites any existing file with the same name.
        StreamWriter sw = new StreamWriter(Application.dataPath + "/Resources/" + name + ".csv", false, Encoding.GetEncoding("utf-8"));
        //見出し行
        sw.WriteLine("CurremtTime,RodPosition," + paramName);
        foreach (OutputData o in OutputDatas)
        {
            var sb = new StringBuilder();
            sb.Append(o.Time).Append(",").Append(o.Rodpos).Append(",").Append(o.Paramvalue);

            sw.WriteLine(sb);
        }
        sw.Flush();
        sw.Close();

        Debug.Log("データを出力しました");
    }

}
public class OutputData
{
    private float m_time;
    private float m_rodpos;
    private double m_paramvalue;

    public float Time { get { return m_time; } }
    public float Rodpos { get { return m_rodpos; } }
    public double Paramvalue { get { return m_paramvalue; } }

    public OutputData(float time, float rodpos, double paramvalue)
    {
        m_time = time;
        m_rodpos =rodpos;
        m_paramvalue = paramvalue;
        
    }
}
