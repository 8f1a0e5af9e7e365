// Stand-in for the commercial LightningChart Ultimate WPF control (not to be had here): only the
// members that WinLightningChart uses. It holds the axes and the points; it draws nothing.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.WPF.LightningChartUltimate.Axes;
using Arction.WPF.LightningChartUltimate.SeriesXY;

namespace Arction.WPF.LightningChartUltimate
{
    public enum Shape { Circle, Cross }

    public class ChartTitle
    {
        public string Text { get; set; }
    }

    public class PointStyle
    {
        public Shape Shape { get; set; }
    }

    public class LineStyle
    {
        public Color Color { get; set; }
    }

    public class LightningChartUltimate : Control
    {
        public ChartTitle Title { get; } = new ChartTitle();

        public Views.ViewXY.ViewXY ViewXY { get; } = new Views.ViewXY.ViewXY();

        // Nesting depth of BeginUpdate/EndUpdate; the real control redraws when it is back at 0.
        private int updateDepth;

        public void BeginUpdate()
        {
            updateDepth++;
        }

        public void EndUpdate()
        {
            if (updateDepth > 0)
                updateDepth--;
        }
    }
}

namespace Arction.WPF.LightningChartUltimate.Axes
{
    public enum AxisValueType { Number, Time }

    public class AxisX
    {
        public AxisValueType ValueType { get; set; }

        public ChartTitle Title { get; } = new ChartTitle();
    }

    public class AxisY
    {
        public AxisValueType ValueType { get; set; }

        public ChartTitle Title { get; } = new ChartTitle();

        private double minimum, maximum;

        public void SetRange(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }
}

namespace Arction.WPF.LightningChartUltimate.SeriesXY
{
    public struct SeriesPoint
    {
        public double X;
        public double Y;
    }

    public class PointLineSeries
    {
        private readonly AxisX axisX;
        private readonly AxisY axisY;
        private readonly List<SeriesPoint> points = new List<SeriesPoint>();

        public PointLineSeries(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
        {
            this.axisX = axisX;
            this.axisY = axisY;
        }

        public ChartTitle Title { get; } = new ChartTitle();

        public PointStyle PointStyle { get; } = new PointStyle();

        public LineStyle LineStyle { get; } = new LineStyle();

        public bool PointsVisible { get; set; }

        /// <summary>Appends the pairs (xValues[i], yValues[i]).</summary>
        public void AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
        {
            // invalidateChart is ignored and nothing is redrawn; in LightningChart, passing true
            // makes the chart redraw with the new points.
            for (int i = 0; i < xValues.Length && i < yValues.Length; i++)
                points.Add(new SeriesPoint { X = xValues[i], Y = yValues[i] });
        }
    }
}

namespace Arction.WPF.LightningChartUltimate.Views.ViewXY
{
    public class ViewXY
    {
        public List<AxisX> XAxes { get; } = new List<AxisX> { new AxisX() };

        public List<AxisY> YAxes { get; } = new List<AxisY> { new AxisY() };

        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
    }
}
