/*
 * A dialog reads a code from a password box and stores it as four 16-bit words in PassWord. Valid
 * input sets DialogResult to true before closing. Any other input resets the box to eight '0'
 * characters, fills the words from those characters and closes without setting DialogResult.
 * Cancel sets DialogResult to false.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ralletia
{
    /// <summary>
    /// PasswordVerification.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordVerification : Window
    {
        public PasswordVerification()
        {
            InitializeComponent();
            // Focus starts in the password box, so the user can type at once.
            pwdEnter.Focus();
        }

        /// <summary>
        /// The same four-element array is filled in place on each Enter, so a caller holding it
        /// sees the new words; the setter replaces the array itself.
        /// </summary>
        private ushort[] _password = new ushort[4];//16位密码
        public ushort[] PassWord
        {
            get { return _password; }
            set { _password = value; }
        }

        private void BtnEnter_Click(object sender, RoutedEventArgs e)
        {
            // Only an input of exactly 16 hex digits is parsed; any other input takes the else
            // branch.
            if (Regex.IsMatch(pwdEnter.Password, @"\A[0-9A-Fa-f]{16}\z"))
            {
                byte[] ascillist = System.Text.Encoding.ASCII.GetBytes(pwdEnter.Password);
                for (int i = 0; i < 4; i++)
                {
                    // Each word is four hex digits parsed in order, so "0123456789ABCDEF" gives
                    // 0x0123, 0x4567, 0x89AB, 0xCDEF.
                    PassWord[i] = Convert.ToUInt16(pwdEnter.Password.Substring(4 * i, 4), 16);
                }
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // Each word below is two ASCII bytes, low byte first: '0' is 0x30, so every word
                // becomes 0x3030.
                pwdEnter.Password = "00000000";
                byte[] ascillist = System.Text.Encoding.ASCII.GetBytes(pwdEnter.Password);
                for (int i = 0; i < 4; i++)
                {
                    PassWord[i] = (ushort)(((ushort)ascillist[2 * i]) | (((ushort)ascillist[2 * i + 1]) << 8));
                }
                this.Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void pwdEnter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return only moves focus to the Enter button; it does not click it.
                btnEnter.Focus();
            }
        }
    }
}
