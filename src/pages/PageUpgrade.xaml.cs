/*
 * Lets the user pick a burn program type and a .bin file, shows the file's bytes as hex text, and
 * raises burn flags on the shared MainWindow.ls object, which is also the page's binding source.
 * Picking a file stores its path, its name and the name's bytes on that object, then reads and
 * displays the contents.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ralletia.pages
{
    /// <summary>
    /// PageUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class PageUpgrade : Page
    {
        public PageUpgrade()
        {
            InitializeComponent();
            DataContext = MainWindow.ls;
        }

        private void btnChProg_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.UpgTypeR = cmbUpgType.Text;
            // The index is shifted by one, so the first entry gives 1; with nothing selected,
            // SelectedIndex is -1 and the value becomes 0.
            MainWindow.ls.UpgType = (ushort)(cmbUpgType.SelectedIndex + 1);
            MainWindow.ls.BurnningMsg.Add(new AlarmMessage() { Message = "烧录程序为: " + MainWindow.ls.UpgTypeR, Appeared = DateTime.Now });
        }

        private void btnChFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "bin文件|*.bin";
            dialog.Title = "选择烧录文件";
            if (dialog.ShowDialog() == true)
            {
                MainWindow.ls.path = dialog.FileName;
                txtChFile.Text = MainWindow.ls.path;
                // Only the text after the last backslash is kept, so the box that was first set to
                // the full path ends up showing just the file name.
                string[] strArrary = MainWindow.ls.path.Split('\\');
                txtChFile.Text = strArrary[strArrary.Length - 1];
                // Replace removes every ".bin" in the name, so "app.bin" becomes "app", while
                // FileNameToByte keeps the extension.
                MainWindow.ls.Filename = strArrary[strArrary.Length - 1].Replace(".bin","");
                MainWindow.ls.FileNameToByte = Encoding.ASCII.GetBytes(strArrary[strArrary.Length - 1]);
                ReadBinFile(MainWindow.ls.path);
            }
        }

        private void ReadBinFile(string path)
        {
            string s = string.Empty;
            int totalLenth;
            int sendLenth;
            byte[] fileContent = new byte[0];
            var fileBin = new FileStream(path, FileMode.Open, FileAccess.Read);
            var reader = new BinaryReader(fileBin);
            totalLenth = (int)fileBin.Length;
            while (totalLenth > 0)
            {
                // The file is read in chunks of at most 256 bytes, so a 600-byte file gives chunks
                // of 256, 256, then 88.
                if (totalLenth / 256 > 0)//每次发送的长度大于允许大小
                    sendLenth = 256;
                else
                    sendLenth = totalLenth % 256;
                fileContent = reader.ReadBytes(sendLenth);//每次发送的内容
                foreach (byte b in fileContent)
                {
                    // Each byte becomes two uppercase hex digits plus a space, so 10 gives "0A ".
                    s += b.ToString("X2");
                    s += " ";
                }
                totalLenth -= sendLenth;
            }
            txtReadBin.Text = s;
            // Closing the BinaryReader also closes the underlying FileStream.
            reader.Close();
        }

        private void btnBurn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetBurnning = true;
        }

        private void btnBurnStr_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetBurnStart = true;
        }

        private void MenuItemUpg_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.BurnningMsg.Clear();
        }
    }
}
