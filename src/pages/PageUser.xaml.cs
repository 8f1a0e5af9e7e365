/*
 * Drives the power button from the system state held in the shared MainWindow.ls object: state 4
 * requests power-on, state 3 requests a reset, and any other state requests shutdown. Each branch
 * sets a countdown time and the button display values. Reset and shutdown are also logged and
 * added to the alarm list, which the context menu clears.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ralletia.pages
{
    /// <summary>
    /// PageUser.xaml 的交互逻辑
    /// </summary>
    public partial class PageUser : Page
    {
        public static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public PageUser()
        {
            InitializeComponent();
            grdMain.DataContext = MainWindow.ls;
        }
        /// <summary>
        /// 开关机按钮
        /// </summary>
        private void BtnPower_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.SysSte == 4)
            {
                MainWindow.ls.PwrW = 1;
                MainWindow.ls.SetPwr = 1;
                // DateTime.Parse of a time alone yields today's date at that time, here a
                // countdown of 2 min 30 s; shutdown uses 30 s and reset uses zero.
                MainWindow.ls.DtStartup = DateTime.Parse("00:02:30");
                MainWindow.ls.PowerBT = 3;
                MainWindow.ls.PowerS = false;

            }
            else if (MainWindow.ls.SysSte == 3)
            {
                MainWindow.ls.SetRst = true;
                MainWindow.ls.DtStartup = DateTime.Parse("00:00:00");
                MainWindow.ls.PowerBT = 3;
                MainWindow.ls.PowerS = false;
                Log.Info("Reset!");
                MainWindow.ls.AlmMsgLst.Add(new AlarmMessage() { Message = "Reset!", Appeared = DateTime.Now });
            }
            else
            {
                MainWindow.ls.PwrW = 0;
                MainWindow.ls.SetPwr = 1;
                MainWindow.ls.DtStartup = DateTime.Parse("00:00:30");
                Log.Info("Shutdown...");
                MainWindow.ls.PowerBT = 0;
                MainWindow.ls.PowerS = false;
                MainWindow.ls.AlmMsgLst.Add(new AlarmMessage() { Message = "Shutdown...", Appeared = DateTime.Now });
            }
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.AlmMsgLst.Clear();
        }

        private void btnPower_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same logic as a single click.
            BtnPower_Click(sender, e);
        }
    }
}
