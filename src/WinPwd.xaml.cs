/*
 * A password-change dialog. The caller can set StrPwdOrg to the current password. The old password
 * is checked with LaserController.CheckPwd, and the two new entries must match. On success the new
 * password is put in StrPwdNew and Passed is set to true before the dialog closes. The caller
 * reads those two properties afterwards to tell a change apart from a cancel.
 */
namespace ralletia
{
    using System.Windows;

    /// <summary>
    /// WinPwd.xaml 的交互逻辑
    /// </summary>
    public partial class WinPwd : Window
    {
        /// <summary>
        /// This value is checked against unless the caller assigns StrPwdOrg before the dialog is
        /// shown.
        /// </summary>
        private string m_strPwdOrg = "abcdef";
        private string m_strPwdOld;
        private string m_strPwdNew;
        private string m_strPwdNew2;
        /// <summary>
        /// Passed stays false when the dialog is cancelled or closed any other way than a
        /// successful change.
        /// </summary>
        private bool m_bPassed=false;


        public string StrPwdOrg
        {
            get { return m_strPwdOrg; }
            set { m_strPwdOrg = value; }
        }

        public string StrPwdOld
        {
            get { return m_strPwdOld; }
            set { m_strPwdOld = value; }
        }

        public string StrPwdNew
        {
            get { return m_strPwdNew; }
            set { m_strPwdNew = value; }
        }

        public string PwdNew2
        {
            get { return m_strPwdNew2; }
            set { m_strPwdNew2 = value; }
        }

        public bool Passed
        {
            get { return m_bPassed; }
            set { m_bPassed = value; }
        }
        public WinPwd()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The arguments are given in the same order as in WinLogin: stored password first,
            // then the typed entry.
            if (LaserController.CheckPwd(StrPwdOrg, pwdOld.Password))
            {
                // This is an ordinal, case-sensitive string comparison of the two new entries.
                if (pwdNew.Password == pwdNew2.Password)
                {
                    MessageBox.Show("密码修改成功!");
                    StrPwdNew = pwdNew.Password;
                    m_bPassed = true; //用于退出循环
                    this.Close();
                }
                else
                {
                    // On either mismatch the dialog stays open for another try, and no attempt
                    // counter is kept here.
                    MessageBox.Show("两次输入的密码不一致!");
                }
            }
            else
            {
                MessageBox.Show("旧密码输入不正确");
            }
        }
    }
}
