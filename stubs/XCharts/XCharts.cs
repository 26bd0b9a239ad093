// Stand-in for the XCharts chart library, not its code: a LineChart keeps its title, axes and
// series with their data, as GraphIndicator writes them, and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    public enum SerieType
    {
        Line,
    }

    public enum SerieSymbolType
    {
        None,
    }

    public class Title
    {
        public string text;
    }

    public class TextStyle
    {
        public float rotate;
        public Vector2 offset;
        public int fontSize;
    }

    public class AxisName
    {
        public enum Location
        {
            Middle,
        }

        public string name;
        public bool show;
        public Location location;
        public TextStyle textStyle = new TextStyle();
    }

    public class AxisLabel
    {
        public TextStyle textStyle = new TextStyle();
        public string numericFormatter;
    }

    public class Axis
    {
        public enum AxisType
        {
            Value,
        }

        public enum AxisMinMaxType
        {
            MinMax,
            Custom,
        }

        public AxisType type;
        public AxisMinMaxType minMaxType;
        public float min;
        public float max;
        public int splitNumber;
        public bool show = true;
        public bool boundaryGap = true;
        public AxisName axisName = new AxisName();
        public AxisLabel axisLabel = new AxisLabel();
        public List<string> data = new List<string>();
    }

    public class XAxis : Axis
    {
    }

    public class YAxis : Axis
    {
    }

    public class SerieSymbol
    {
        public SerieSymbolType type;
        public bool show = true;
    }

    public class LineStyle
    {
        public float opacity = 1;
    }

    /// <summary>One point: its x index, then its value.</summary>
    public class SerieData
    {
        public List<float> data = new List<float>();
    }

    public class Serie
    {
        public string name;
        public bool show;
        public int yAxisIndex;
        public SerieSymbol symbol = new SerieSymbol();
        public LineStyle lineStyle = new LineStyle();
        public List<SerieData> data = new List<SerieData>();

        public void RemoveData(int index)
        {
            data.RemoveAt(index);
        }
    }

    public class Series
    {
        public List<Serie> list = new List<Serie>();

        public Serie AddSerie(SerieType type, string serieName, bool show)
        {
            var serie = new Serie { name = serieName, show = show };
            list.Add(serie);
            return serie;
        }
    }

    public class LineChart : MonoBehaviour
    {
        public Title title { get; } = new Title();
        public XAxis xAxis0 { get; } = new XAxis();
        public List<YAxis> yAxes { get; } = new List<YAxis> { new YAxis(), new YAxis() };
        public YAxis yAxis0 { get { return yAxes[0]; } }
        public YAxis yAxis1 { get { return yAxes[1]; } }
        public Series series { get; } = new Series();

        public void AddXAxisData(string category)
        {
            xAxis0.data.Add(category);
        }

        public Serie AddSerie(SerieType type, string serieName, bool show)
        {
            return series.AddSerie(type, serieName, show);
        }

        public void AddData(int serieIndex, float value)
        {
            var serie = series.list[serieIndex];
            serie.data.Add(new SerieData { data = { serie.data.Count, value } });
        }

        /// <summary>Clears the series and the x labels.</summary>
        public void RemoveData()
        {
            series.list.Clear();
            xAxis0.data.Clear();
        }
    }
}
