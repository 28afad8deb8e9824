// Stand-in for the commercial DevExpress ASP.NET controls, written from this application's callers:
// the chart. Each named series is bound to a table (argument and value fields) and drawn as plain
// SVG bars with value labels, axis titles and value-axis labels (NumericOptions.Precision decimals).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.XtraCharts
{
    public class SeriesPoint
    {
        public SeriesPoint(string argument, params double[] values)
        {
            Argument = argument;
            Values = values;
        }

        public string Argument { get; private set; }
        public double[] Values { get; private set; }
    }

    public class ValueDataMemberCollection : Collection<string>
    {
        public void AddRange(string[] members)
        {
            foreach (string member in members)
                Add(member);
        }
    }

    public class Series
    {
        private readonly ValueDataMemberCollection _valueDataMembers = new ValueDataMemberCollection();
        private readonly List<SeriesPoint> _points = new List<SeriesPoint>();

        public Series()
        {
            Name = ArgumentDataMember = string.Empty;
            LabelsVisible = true;
        }

        public string Name { get; set; }
        public bool LabelsVisible { get; set; }

        /// <summary>A bar color such as "#4f81bd"; empty for the default.</summary>
        public string Color { get; set; }

        [Browsable(false)]
        public object DataSource { get; set; }

        public string ArgumentDataMember { get; set; }

        [Browsable(false)]
        public ValueDataMemberCollection ValueDataMembers { get { return _valueDataMembers; } }

        [Browsable(false)]
        public List<SeriesPoint> Points { get { return _points; } }

        internal void Bind(Control owner)
        {
            if (DataSource == null)
                return;
            _points.Clear();
            List<string> fields;
            foreach (var record in DataHelper.Records(DataHelper.Resolve(owner, DataSource, null), out fields))
            {
                double[] values = ValueDataMembers.Select(member =>
                {
                    object value = DataHelper.Field(record, member);
                    // A null or DBNull field becomes a zero-height bar in this stub. DevExpress
                    // instead makes an empty point, which draws no bar.
                    return value == null || value == DBNull.Value ? 0 : Convert.ToDouble(value, CultureInfo.CurrentCulture);
                }).ToArray();
                _points.Add(new SeriesPoint(Convert.ToString(DataHelper.Field(record, ArgumentDataMember)), values));
            }
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series this[string name]
        {
            get { return this.FirstOrDefault(series => series.Name == name); }
        }
    }

    public class AxisTitle
    {
        public AxisTitle()
        {
            Text = string.Empty;
        }

        /// <summary>Shown when not empty.</summary>
        [NotifyParentProperty(true)] public string Text { get; set; }
    }

    public class NumericOptions
    {
        public NumericOptions()
        {
            Precision = 2;
        }

        [NotifyParentProperty(true)] public int Precision { get; set; }
    }

    public class Axis
    {
        private readonly AxisTitle _title = new AxisTitle();
        private readonly NumericOptions _numericOptions = new NumericOptions();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisTitle Title { get { return _title; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NumericOptions NumericOptions { get { return _numericOptions; } }
    }

    public abstract class Diagram
    {
    }

    public class XYDiagram : Diagram
    {
        private readonly Axis _axisX = new Axis();
        private readonly Axis _axisY = new Axis();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Axis AxisX { get { return _axisX; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Axis AxisY { get { return _axisY; } }
    }

    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public CustomDrawSeriesPointEventArgs(Series series, SeriesPoint seriesPoint, string labelText)
        {
            Series = series;
            SeriesPoint = seriesPoint;
            LabelText = labelText;
        }

        public Series Series { get; private set; }
        public SeriesPoint SeriesPoint { get; private set; }
        public string LabelText { get; set; }
    }
}

namespace DevExpress.XtraCharts.Web
{
    /// <summary>A bar chart of its Series (declared in markup by Name), drawn when data-bound.</summary>
    public class WebChartControl : ASPxWebControl
    {
        private static readonly string[] Colors = { "#4f81bd", "#c0504d", "#9bbb59", "#8064a2" };
        private readonly SeriesCollection _series = new SeriesCollection();
        private readonly XYDiagram _diagram = new XYDiagram();
        private bool _bound;

        public WebChartControl() : base(HtmlTextWriterTag.Div)
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SeriesCollection Series { get { return _series; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XYDiagram Diagram { get { return _diagram; } }

        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;

        protected override string ClientKind
        {
            get { return "chart"; }
        }

        protected override void BindData()
        {
            foreach (Series series in Series)
                series.Bind(this);
            _bound = true;
        }

        private static string Text(double x, double y, string anchor, string text, string extra = "")
        {
            return string.Format(CultureInfo.InvariantCulture, "<text x=\"{0:0.#}\" y=\"{1:0.#}\" text-anchor=\"{2}\" font-size=\"11\"{3}>{4}</text>",
                x, y, anchor, extra, HttpUtility.HtmlEncode(text));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            double width = Width.Type == UnitType.Pixel ? Width.Value : 400;
            double height = Height.Type == UnitType.Pixel ? Height.Value : 300;
            const double left = 70, top = 20, right = 10, bottom = 60;
            double plotWidth = width - left - right, plotHeight = height - top - bottom;
            var svg = new StringBuilder();
            svg.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\">", width, height);
            // Bars, tick labels and argument labels appear only after BindData has run. That holds
            // even for points added by hand to Series.Points. DevExpress draws such points without
            // any data binding.
            if (_bound)
            {
                List<string> arguments = Series.SelectMany(series => series.Points.Select(point => point.Argument)).Distinct().ToList();
                double max = Math.Max(0, Series.SelectMany(series => series.Points).Select(point => point.Values.FirstOrDefault()).DefaultIfEmpty(0).Max());
                double min = Math.Min(0, Series.SelectMany(series => series.Points).Select(point => point.Values.FirstOrDefault()).DefaultIfEmpty(0).Min());
                if (max == min)
                    max = min + 1;
                Func<double, double> y = value => top + plotHeight * (max - value) / (max - min);
                string format = "N" + Diagram.AxisY.NumericOptions.Precision.ToString(CultureInfo.InvariantCulture);
                for (int tick = 0; tick <= 4; tick++)
                {
                    double value = min + (max - min) * tick / 4;
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<line x1=\"{0}\" x2=\"{1}\" y1=\"{2:0.#}\" y2=\"{2:0.#}\" stroke=\"#ddd\"/>", left, left + plotWidth, y(value));
                    svg.Append(Text(left - 4, y(value) + 4, "end", value.ToString(format)));
                }
                double slot = arguments.Count == 0 ? plotWidth : plotWidth / arguments.Count;
                double barWidth = slot * 0.7 / Math.Max(1, Series.Count);
                for (int s = 0; s < Series.Count; s++)
                {
                    string color = string.IsNullOrEmpty(Series[s].Color) ? Colors[s % Colors.Length] : Series[s].Color;
                    foreach (SeriesPoint point in Series[s].Points)
                    {
                        double value = point.Values.FirstOrDefault();
                        double x = left + slot * arguments.IndexOf(point.Argument) + slot * 0.15 + barWidth * s;
                        svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"{0:0.#}\" y=\"{1:0.#}\" width=\"{2:0.#}\" height=\"{3:0.#}\" fill=\"{4}\"/>",
                            x, Math.Min(y(value), y(0)), barWidth, Math.Abs(y(value) - y(0)), HttpUtility.HtmlAttributeEncode(color));
                        var label = new CustomDrawSeriesPointEventArgs(Series[s], point, value.ToString(format));
                        if (CustomDrawSeriesPoint != null)
                            CustomDrawSeriesPoint(this, label);
                        if (Series[s].LabelsVisible)
                            svg.Append(Text(x + barWidth / 2, Math.Min(y(value), y(0)) - 3, "middle", label.LabelText));
                    }
                }
                for (int a = 0; a < arguments.Count; a++)
                    svg.Append(Text(left + slot * (a + 0.5), top + plotHeight + 14, "middle", arguments[a]));
                svg.AppendFormat(CultureInfo.InvariantCulture, "<line x1=\"{0}\" x2=\"{1}\" y1=\"{2:0.#}\" y2=\"{2:0.#}\" stroke=\"#888\"/>", left, left + plotWidth, y(0));
            }
            // An axis title is drawn whenever its Text is not empty, since this stub's AxisTitle
            // has no visibility setting. DevExpress shows an axis title only when its visibility
            // is switched on.
            if (Diagram.AxisX.Title.Text.Length > 0)
                svg.Append(Text(left + plotWidth / 2, height - 8, "middle", Diagram.AxisX.Title.Text, " font-weight=\"bold\""));
            if (Diagram.AxisY.Title.Text.Length > 0)
                svg.Append(Text(14, top + plotHeight / 2, "middle", Diagram.AxisY.Title.Text,
                    string.Format(CultureInfo.InvariantCulture, " font-weight=\"bold\" transform=\"rotate(-90 14 {0:0.#})\"", top + plotHeight / 2)));
            writer.Write(svg.Append("</svg>").ToString());
        }
    }
}
