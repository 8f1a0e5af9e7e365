/*
 * Reads a verification code from a password box and turns up to 8 characters into four
 * byte-swapped UInt16 words in VerifyCode. It also clears the shared MainWindow.ls.CtVerifyCode,
 * then closes with DialogResult true. An empty entry is refused and the dialog stays open.
 */
namespace ralletia
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// WriteVerify.xaml 的交互逻辑
    /// </summary>
    public partial class WriteVerify : Window
    {
        /// <summary>
        /// The caller reads this after ShowDialog returns true.
        /// </summary>
        public UInt16[] VerifyCode = new UInt16[4];

        public WriteVerify()
        {
            this.InitializeComponent();
            pwdNow.Focus();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (pwdNow.Password != "")
            {
                // The shared code is cleared here; this dialog does not fill it again.
                Array.Clear(MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
                // Each character keeps only its low 8 bits.
                var VerifyBytes = pwdNow.Password.Select(c=>(byte)c).ToArray();

                // 8 bytes fill the four words exactly; when fewer are copied, the remaining bytes
                // of a new dialog stay zero.
                var cnt = VerifyBytes.Length > 8 ? 8 : VerifyBytes.Length; //最多复制8个
                // The bytes are copied raw into the ushort array's memory. On a little-endian
                // machine, "AB" (0x41, 0x42) becomes the word 0x4241.
                Buffer.BlockCopy(VerifyBytes, 0, VerifyCode, 0, cnt);

                //将4个UInt16的高低字节交换
                for (int i = 0; i < VerifyCode.Length; i++)
                {
                    // GetBytes followed by Reverse always swaps the two bytes, so 0x4241 becomes
                    // 0x4142 and the first character ends up in the high byte.
                    var ba = System.BitConverter.GetBytes(VerifyCode[i]);
                    System.Array.Reverse(ba);
                    VerifyCode[i] = System.BitConverter.ToUInt16(ba, 0);
                }

                // Setting DialogResult closes a window that was opened with ShowDialog.
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("验证码不能为空");
                pwdNow.Focus();
            }
        }



        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void PwdNow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter only moves focus to the OK button; it does not run BtnOk_Click by itself.
                btnOk.Focus();
            }
        }
    }
}
