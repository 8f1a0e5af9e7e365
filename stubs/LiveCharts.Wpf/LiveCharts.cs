// Stand-in for the LiveCharts 0.9 chart library (not served by the package registry): only the
// members that WinMonitor and LaserController use. It holds the series and labels; it draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public enum LegendLocation { None, Top, Right, Bottom, Left }

    /// <summary>The values of one series; the chart adds and trims them through IList.</summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    public class SeriesCollection : Collection<Wpf.LineSeries>
    {
    }
}

namespace LiveCharts.Wpf
{
    public class LineSeries
    {
        public string Title { get; set; }

        public IList Values { get; set; }

        public Geometry PointGeometry { get; set; }
    }

    public static class DefaultGeometries
    {
        public static readonly Geometry Cross = Geometry.Parse("M0,0 L1,1 M0,1 L1,0");
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register("Labels", typeof(IList<string>), typeof(Axis));

        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }
    }

    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(SeriesCollection), typeof(CartesianChart));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public LegendLocation LegendLocation { get; set; }

        public List<Axis> AxisX { get; } = new List<Axis>();
    }
}
