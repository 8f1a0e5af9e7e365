/*
 * A window charts the shared values Tk1 and Tk2 with LiveCharts, sampling them about once a
 * second. The constructor puts a new two-series collection and a new label list on the shared
 * MainWindow.ls, which is also its DataContext, then starts a BackgroundWorker. The worker sleeps,
 * reads both values, and adds a label and one value to each series on the UI thread. Closing the
 * window cancels the worker, and its completion handler then shows a message. linestart runs a
 * separate endless loop on a TaskEx thread that adds to the same lists directly from that thread.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

using LiveCharts;
using LiveCharts.Wpf;

namespace ralletia
{
    /// <summary>
    /// WinMonitor.xaml 的交互逻辑
    /// </summary>
    public partial class WinMonitor : Window
    {
        /// <summary>
        /// Last sampled values, written on the worker thread and read inside the lambda passed to
        /// Dispatcher.Invoke.
        /// </summary>
        private double _trend1, _trend2;
        public BackgroundWorker bkgMonitor;
        public int count = 0;
        public WinMonitor()
        {
            InitializeComponent();
            this.DataContext = MainWindow.ls;

            // Assigning here replaces the collection on the shared object, so anything else
            // reading ls.SeriesCollection now sees these two series.
            MainWindow.ls.SeriesCollection = new SeriesCollection
            {
                new LineSeries
                {
                    Title = "CT1",
                    Values = new ChartValues<double> {MainWindow.ls.Tk1},
                    PointGeometry = LiveCharts.Wpf.DefaultGeometries.Cross
                },
                new LineSeries
                {
                    Title = "CT2",
                    Values = new ChartValues<double> {MainWindow.ls.Tk2},
                    PointGeometry = null
                }
            };
            // Labels start with four entries and each series with one value. After 101 ticks the
            // labels number 105 and each series 102; one removal each gives steady lengths of 104
            // and 101.
            MainWindow.ls.Labels = new List<string> { "1", "3", "2", "4" };
            StartMonitor();
            // CancelAsync only sets CancellationPending; the loop sees it after its current sleep,
            // up to a second later.
            Closed += delegate { bkgMonitor.CancelAsync(); };
        }

        private void StartMonitor()
        {
            bkgMonitor = new BackgroundWorker();
            // Without this, CancelAsync throws InvalidOperationException.
            bkgMonitor.WorkerSupportsCancellation = true;
            bkgMonitor.DoWork += new DoWorkEventHandler(this.BkgMonitor_DoWork);
            bkgMonitor.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BkgMonitor_RunWorkerCompleted);
            bkgMonitor.RunWorkerAsync();
        }

        /*******关闭状态监测线程********/
        private void BkgMonitor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Shown when DoWork returns after cancellation.
            MessageBox.Show("结束拷机监测！");
        }

        private void BkgMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both loops end once the worker is cancelled, as closing the window does.
            while (!bkgMonitor.CancellationPending)
            {
                while (!bkgMonitor.CancellationPending)
                {
                    // Sleeping first means the first sample comes one second after start.
                    Thread.Sleep(1000);
                    _trend1 = MainWindow.ls.Tk1;
                    _trend2 = MainWindow.ls.Tk2;
                    // Labels and both series grow by one entry per second. They are changed on
                    // the UI thread, which draws them.
                    Dispatcher.Invoke(() =>
                    {
                        MainWindow.ls.Labels.Add(DateTime.Now.ToString());
                        MainWindow.ls.SeriesCollection[0].Values.Add(_trend1);
                        MainWindow.ls.SeriesCollection[1].Values.Add(_trend2);
                        count++;
                        // count belongs to this window. After it passes 100, every tick removes
                        // the oldest entry, so each list keeps a steady length.
                        if (count > 100)
                        {
                            MainWindow.ls.Labels.RemoveAt(0);
                            MainWindow.ls.SeriesCollection[0].Values.RemoveAt(0);
                            MainWindow.ls.SeriesCollection[1].Values.RemoveAt(0);
                        }
                    });
                }
            }
        }

        public Func<double, string> Formatter { get; set; }
        public Func<double, string> YFormatter { get; set; }


        /// <summary>
        /// Unlike the worker, this loop has no cancellation check and never trims the lists.
        /// </summary>
        public void linestart()
        {
            TaskEx.Run(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    _trend1 = MainWindow.ls.Tk1;
                    _trend2 = MainWindow.ls.Tk2;
                    // These adds run on the TaskEx thread, not through the Dispatcher.
                    MainWindow.ls.Labels.Add(DateTime.Now.ToString());
                    MainWindow.ls.SeriesCollection[0].Values.Add(_trend1);
                    MainWindow.ls.SeriesCollection[1].Values.Add(_trend2);
                }
            });
        }
    }
}
