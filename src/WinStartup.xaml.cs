/*
 * A progress window for the startup or shutdown sequence, bound to the shared MainWindow.ls. Every
 * close request is cancelled except the one made by the Abort button. That button asks for
 * confirmation while StartupStep is below 100; at 100 or above, it moves a finished self-test back
 * to off.
 */
namespace ralletia
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    /// <summary>
    /// WinStartup.xaml 的交互逻辑
    /// </summary>
    public partial class WinStartup : Window
    {
        Boolean bExit=false;
        public WinStartup()
        {
            this.InitializeComponent();
            // Bindings inside spPgb read their values from the shared MainWindow.ls.
            spPgb.DataContext = MainWindow.ls;
        }


        private void Abort_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.StartupStep < 100)
            {
                if (MessageBox.Show("是否中止开关机过程？", "中止", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            }
            else
            {
                // Only the ssModeDone step is changed; any other self-test step is left as it is.
                if (MainWindow.m_lsrSelfTestStep == LsrSelfTestStep.ssModeDone)
                    MainWindow.m_lsrSelfTestStep = LsrSelfTestStep.ssModeOff;
            }        
            // bExit must be set before Close, or OnClosing cancels the close.
            bExit = true;
            this.Close();
        }


        #region 如果开机步骤没有完成,禁止用alt+F4关窗口
        protected override void OnClosing(CancelEventArgs e)
        {
            // Close calls from any other code are cancelled as well, not only Alt+F4.
            if (bExit)
                base.OnClosing(e);
            else
                e.Cancel = true;
        }
        #endregion


    }
}
