/*
 * A login dialog that checks one entry in a fixed order. After too many failures a click does
 * nothing. A 16-hex-digit entry is stored as a four-word code. Otherwise the entry is tried
 * against each level password through LaserController.CheckPwd. A success sets state on the shared
 * MainWindow.ls, resets MainWindow.RetryTimes and closes the dialog; a failure shows a message and
 * increments the counter.
 */
namespace ralletia
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// WinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WinLogin : Window
    {
        /// <summary>
        /// Four 16-bit words parsed from a 16-hex-digit entry, one word per 4 characters.
        /// </summary>
        ushort[] _password = new ushort[4];
        public ushort[] PassWord
        {
            get { return _password; }
            set { _password = value; }
        }

        public WinLogin()
        {
            this.InitializeComponent();
            pwdNow.Focus();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Once RetryTimes reaches 7, a click skips every check: no message appears, the
            // counter stays the same and the window stays open.
            if (MainWindow.RetryTimes > 6)
            {
            }
            else if (Regex.IsMatch(pwdNow.Password, @"\A[0-9A-Fa-f]{16}\z"))
            {
                // Any entry of 16 hex digits is taken as a code before the level passwords are
                // compared, so such a level password never logs in. Each 4-character group is hex
                // ("00FF" gives 255); any other entry goes on to the level passwords.
                for (int i = 0; i < 4; i++)
                {
                    PassWord[i]=Convert.ToUInt16(pwdNow.Password.Substring(i * 4, 4),16);
                }
                // The number of words copied is the length of VerifyCodeClearTimer1, the
                // destination, not of PassWord.
                Array.Copy(PassWord, MainWindow.ls.VerifyCodeClearTimer1, MainWindow.ls.VerifyCodeClearTimer1.Length);
                // This dialog only sets the state to WaitforWriteDone and does nothing more with
                // the code after that.
                MainWindow.ls.VerifyCodeStateClearTimer1= VerifyCodeState.WaitforWriteDone;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdEng, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulEng;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdSu, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulSu;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdUpg, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulUpg;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdOpti, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulOpti;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdMove, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulMove;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else if (LaserController.CheckPwd(MainWindow.ls.StrPwdZero, pwdNow.Password))
            {
                MainWindow.ls.UserLevel = UsrLvl.ulZero;
                MainWindow.RetryTimes = 0;   //成功后复原
                this.Close();
            }
            else
            {
                MessageBox.Show("Password Error!");
                // Only failures increase the counter, and every success resets it. Starting from
                // 6, one more failure gives 7 and blocks later clicks.
                MainWindow.RetryTimes ++;
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves UserLevel and RetryTimes as they are.
            this.Close();
        }

        private void PwdNow_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only moves focus to the login button; it does not run BtnLogin_Click by
            // itself.
            if (e.Key == Key.Return)
            {
                btnLogin.Focus();
            }
        }
    }
}
