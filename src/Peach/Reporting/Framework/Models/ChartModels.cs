/*
 * Plain property bags that describe a chart: a title, optional axes and a list of data series,
 * each series holding its points. ChartModel fixes a default chart type and a legend flag in its
 * constructor. Each AddDataSet call turns parallel arrays into DataPoint objects, wraps them in a
 * ChartInstance and appends it to data, so series appear in the order they were added. Which
 * DataPoint field receives the category name depends on the chart type.
 */
using System.Collections.Generic;

namespace Peach.Reporting.Framework.Models
{
    public class DataPoint
    {
        public int? y { get; set; }
        public string x { get; set; }
        public string name { get; set; }
        public string label { get; set; }
    }

    public class ChartInstance
    {
        public string name { get; set; }

        public string type { get; set; }
        public bool showInLegend { get; set; }

        public string toolTipContent { get; set; }

        public string indexLabel { get; set; }

        public string indexLabelPlacement { get; set; }
        public string indexLabelFontColor { get; set; }

        public List<DataPoint> dataPoints { get; set; }
    }

    public class AxisX
    {
        public string valueFormatString { get; set; }
        public object minimum { get; set; }
        public object maximum { get; set; }
        public int interval { get; set; }
    }

    public class AxisY
    {
        public string title { get; set; }
        public string interlacedColor { get; set; }
        public string gridColor { get; set; }
    }

    public class ChartModel
    {
        /// <summary>
        /// Leaves width null; the second constructor is the only one that sets it.
        /// </summary>
        public ChartModel(string _title, string type, bool showLegend = false)
        {
            _type = type;
            _showLegend = showLegend;
            title = new Title()
            { text = _title };
            data = new List<ChartInstance>();
        }
        public ChartModel(string _title, string type, bool showLegend, int? _width)
        {
            _type = type;
            _showLegend = showLegend;
            width = _width;
            title = new Title() { text = _title };
            data = new List<ChartInstance>();
        }

        /// <summary>
        /// Private, so these hold the defaults used by AddDataSet but are not among the model's
        /// public properties.
        /// </summary>
        string _type { get; set; }
        bool _showLegend { get; set; }

        public int? width { get; set; }
        public Title title { get; set; }

        public AxisX axisX { get; set; }
        public AxisY axisY2 { get; set; }

        public List<ChartInstance> data { get; set; }

        /// <summary>
        /// names and y are parallel; y must have at least names.Length items or indexing throws. A
        /// null type falls back to the constructor's type. For example, names ["A","B"], y [3,5]
        /// and type "bar" give two points: label A with y 3, and label B with y 5.
        /// </summary>
        public void AddDataSet(string name, string[] names, int[] y, string type = null)
        {
            if (type == null)
                type = _type;

            List<DataPoint> pts = new List<DataPoint>();

            for (int i = 0; i < names.Length; i++)
            {
                switch (type)
                {
                    // Pie points carry the category in name, while the chart types below carry it
                    // in label.
                    case "pie":
                        pts.Add(new DataPoint()
                        {
                            name = names[i],
                            y = y[i]
                        });
                        break;

                    case "column":
                    case "bar":
                    case "doughnut":
                    case "line":
                        pts.Add(new DataPoint()
                        {
                            label = names[i],
                            y = y[i],
                        });
                        // Any type not listed in this switch adds no points, so the series is
                        // appended with an empty dataPoints list.
                        break;
                }
            }

            // Every series gets the same index label template, white text placed inside, and the
            // legend flag from the constructor.
            data.Add(new ChartInstance()
            {
                name = name,
                type = type,
                showInLegend = _showLegend,
                dataPoints = pts,
                indexLabel = "{name} - {y}",
                indexLabelFontColor = "white",
                indexLabelPlacement = "inside"
            });
        }

        /// <summary>
        /// Numeric x values are stored as strings, and the type does not choose fields here. y must
        /// be at least as long as x.
        /// </summary>
        public void AddDataSet(string name, int[] x, int[] y, string type = null)
        {
            List<DataPoint> pts = new List<DataPoint>();

            if (type == null)
                type = _type;
            

            for (int i = 0; i < x.Length; i++)
            {
                pts.Add(new DataPoint()
                {
                    x = x[i].ToString(),
                    y = y[i]
                });
            }

            data.Add(new ChartInstance()
            {
                name = name,
                type = type,
                showInLegend = _showLegend,
                dataPoints = pts,
                indexLabel = "{name} - {y}",
                indexLabelFontColor = "white",
                indexLabelPlacement = "inside"
            });
        }
    }

    public class Title
    {
        public string text { get; set; }
    }
}
