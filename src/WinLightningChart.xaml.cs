/*
 * A window plots the two values Tk1 and Tk2 from the shared MainWindow.ls as series CT1 and CT2,
 * one new point each per timer tick. The constructor sets up a time X axis and a Y axis fixed at
 * 30 to 60, adds both series and hooks its tick handler onto the shared timer. Each tick reads the
 * two current values and appends them at the same X, which is the count of ticks so far. Both
 * additions sit between BeginUpdate and EndUpdate so the chart updates once per tick.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Arction.WPF.LightningChartUltimate;
using Arction.WPF.LightningChartUltimate.Views.ViewXY;
using Arction.WPF.LightningChartUltimate.SeriesXY;
using Arction.WPF.LightningChartUltimate.Axes;
using System.Windows.Media;

namespace ralletia
{
    /// <summary>
    /// WinLightningChart.xaml 的交互逻辑
    /// </summary>
    public partial class WinLightningChart : Window
    {
        /// <summary>
        /// The timer is static, so every open window has its own Tick handler on the same timer
        /// and sets its interval again; a window takes its handler off when it closes.
        /// </summary>
        private static DispatcherTimer readDataTimer = new DispatcherTimer();
        /// <summary>
        /// One-element buffers, reused on every tick, hold the single point passed to AddPoints.
        /// </summary>
        private double[] trendX = new double[1];
        private double[] trendY = new double[1];
 
        /// <summary>
        /// Counts this window's ticks and gives the X value of each point: 0, 1, 2 and so on.
        /// </summary>
        public double timer = 0;
        public ViewXY chartView;
        public AxisX axisX;
        public AxisY axisY;
        public PointLineSeries plsCT1, plsCT2;
        public SeriesPoint sp;

        public WinLightningChart()
        {
            InitializeComponent();
            this.DataContext = MainWindow.ls;
            this.lightningChart1.Name = "温度监测";
            this.lightningChart1.Title.Text = "倍频温度";

            chartView = lightningChart1.ViewXY;
            axisX = chartView.XAxes[0];
            axisX.ValueType = AxisValueType.Time;
            axisX.Title.Text = "Time";

            axisY = chartView.YAxes[0];
            // The Y range stays fixed at 30 to 60.
            axisY.SetRange(30, 60);
            axisY.ValueType = AxisValueType.Number;
            axisY.Title.Text = "Temp(℃)";

            plsCT1 = new PointLineSeries(chartView, axisX, axisY);
            plsCT1.Title.Text = "CT1";
            plsCT1.PointStyle.Shape = Shape.Cross;
            plsCT1.PointsVisible = true;
            plsCT1.LineStyle.Color = Colors.Blue;
            chartView.PointLineSeries.Add(plsCT1);

            plsCT2 = new PointLineSeries(chartView, axisX, axisY);
            plsCT2.Title.Text = "CT2";
            plsCT2.PointStyle.Shape = Shape.Circle;
            plsCT2.PointsVisible = true;
            plsCT2.LineStyle.Color = Colors.Green;
            chartView.PointLineSeries.Add(plsCT2);

            // Each tick appends one point to each series.
            readDataTimer.Tick += ReadDataTimer_Tick;
            // One second; each new window sets the same interval again.
            readDataTimer.Interval = new TimeSpan(0, 0, 0, 1);
            readDataTimer.Start();
            // Only this window's handler is removed; the shared timer is not stopped.
            Closed += delegate { readDataTimer.Tick -= ReadDataTimer_Tick; };
        }

        private void ReadDataTimer_Tick(object sender, EventArgs e)
        {
            lightningChart1.BeginUpdate();
            // The post-increment gives the current count as X, then advances it for the next tick.
            sp.X = timer++;
            sp.Y = MainWindow.ls.Tk1;
            trendX[0] = sp.X;
            trendY[0] = sp.Y;
            plsCT1.AddPoints(trendX, trendY, true);
            // trendX is unchanged, so the CT2 point shares the CT1 point's X value.
            sp.Y = MainWindow.ls.Tk2;
            trendY[0] = sp.Y;
            plsCT2.AddPoints(trendX, trendY, true);
            lightningChart1.EndUpdate();
        }
    }
}
