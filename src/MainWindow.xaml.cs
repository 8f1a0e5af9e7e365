namespace ralletia
{
    using System;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑. Holds the one LaserController and the serial port that every
    /// page and window talks to the device through.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static LaserController ls = new LaserController();
        public static SerialPort serialPort = new SerialPort();   // 9600 8N1
        public static int RetryTimes = 0;                          // 登录失败次数
        public static LsrSelfTestStep m_lsrSelfTestStep = LsrSelfTestStep.ssModeOff;
        public static MoveUpdate m_muSet = MoveUpdate.muIdle;
        // Reset pauses the poll worker (pause button, optimizers); Set lets it go on.
        public static ManualResetEvent manualReset = new ManualResetEvent(true);

        // One request and its reply at a time: the poll worker and the optimizers share the port.
        private static readonly object portLock = new object();
        private const byte SlaveId = 1;

        public MainWindow()
        {
            InitializeComponent();
            ls.OpenParam();
            DataContext = ls;
            serialPort.ReadTimeout = 500;
            serialPort.WriteTimeout = 500;
            cmbPort.ItemsSource = SerialPort.GetPortNames();
            cmbPort.SelectedIndex = 0;
        }

        private void CmbPort_DropDownOpened(object sender, EventArgs e)
        {
            cmbPort.ItemsSource = SerialPort.GetPortNames();
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                ls.StrbtnConnect = ComSta.csClosed;
                return;
            }
            try
            {
                serialPort.PortName = cmbPort.Text;
                serialPort.Open();
                ls.StrbtnConnect = ComSta.csOpened;
                ls.ErrMsg = "";
            }
            catch (Exception ex)
            {
                ls.ErrMsg = ex.Message;
            }
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            WinLogin winLogin = new WinLogin();
            winLogin.Title = "User Login";
            winLogin.Owner = this;
            winLogin.ShowDialog();
            ShowTabs(ls.UserLevel);
        }

        /// <summary>
        /// Shows the tabs of a level: ulEng User + Eng, ulSu User + Eng + Dev, ulUpg the Upg tab,
        /// ulOpti the Opti tab; other levels leave the tabs as they are.
        /// </summary>
        private static void ShowTabs(UsrLvl level)
        {
            if (level == UsrLvl.ulEng || level == UsrLvl.ulSu)
            {
                ls.tabItemUserVis = "Visible"; ls.tabItemEngVis = "Visible";
                ls.tabItemDevVis = level == UsrLvl.ulSu ? "Visible" : "Hidden";
                ls.tabItemUpgVis = "Hidden"; ls.tabItemOptiVis = "Hidden";
                ls.tabItemUserWidth = 400; ls.tabItemEngWidth = 400;
                ls.tabItemDevWidth = (ushort)(level == UsrLvl.ulSu ? 400 : 0);
                ls.tabItemUpgWidth = 0; ls.tabItemOptiWidth = 0;
                ls.LeftTabControlSel = 1;
            }
            else if (level == UsrLvl.ulUpg || level == UsrLvl.ulOpti)
            {
                bool upg = level == UsrLvl.ulUpg;
                ls.tabItemUserVis = "Hidden"; ls.tabItemEngVis = "Hidden"; ls.tabItemDevVis = "Hidden";
                ls.tabItemUpgVis = upg ? "Visible" : "Hidden"; ls.tabItemOptiVis = upg ? "Hidden" : "Visible";
                ls.tabItemUserWidth = 0; ls.tabItemEngWidth = 0; ls.tabItemDevWidth = 0;
                ls.tabItemUpgWidth = (ushort)(upg ? 800 : 0); ls.tabItemOptiWidth = (ushort)(upg ? 0 : 800);
                ls.LeftTabControlSel = (ushort)(upg ? 3 : 4);
            }
        }

        /// <summary>
        /// Starts the self test; the poll worker carries it to the device and follows its progress.
        /// </summary>
        public static void SelfTest()
        {
            m_lsrSelfTestStep = LsrSelfTestStep.ssModeStart;
            ls.StartupStep = 0;
            new WinStartup().Show();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (serialPort.IsOpen)
                serialPort.Close();
        }

        #region Modbus RTU
        /// <summary>
        /// Function 04: reads vals.Length input registers from addr. False, with ls.ErrMsg set, on
        /// a timeout or a bad reply.
        /// </summary>
        public static bool ReadInputRegs(ushort addr, ref ushort[] vals)
        {
            int n = vals.Length;
            byte[] reply = Request(new byte[] { SlaveId, 0x04, (byte)(addr >> 8), (byte)addr, (byte)(n >> 8), (byte)n }, 5 + 2 * n);
            if (reply == null)
                return false;
            for (int i = 0; i < n; i++)
                vals[i] = (ushort)((reply[3 + 2 * i] << 8) | reply[4 + 2 * i]);
            return true;
        }

        /// <summary>
        /// Function 16 (0x10): writes vals to vals.Length registers from addr. False, with
        /// ls.ErrMsg set, on a timeout or a bad reply.
        /// </summary>
        public static bool WriteRegs(ushort addr, ref ushort[] vals)
        {
            int n = vals.Length;
            byte[] frame = new byte[7 + 2 * n];
            frame[0] = SlaveId; frame[1] = 0x10;
            frame[2] = (byte)(addr >> 8); frame[3] = (byte)addr;
            frame[4] = (byte)(n >> 8); frame[5] = (byte)n;
            frame[6] = (byte)(2 * n);
            for (int i = 0; i < n; i++)
            {
                frame[7 + 2 * i] = (byte)(vals[i] >> 8);
                frame[8 + 2 * i] = (byte)vals[i];
            }
            return Request(frame, 8) != null;
        }

        /// <summary>
        /// Sends one request (CRC appended) and reads a reply of replyLength bytes. Returns the reply
        /// when its CRC, slave and function match, else null with ls.ErrMsg set.
        /// </summary>
        private static byte[] Request(byte[] pdu, int replyLength)
        {
            byte[] frame = new byte[pdu.Length + 2];
            Array.Copy(pdu, frame, pdu.Length);
            ushort crc = Crc16(frame, pdu.Length);
            frame[pdu.Length] = (byte)crc;
            frame[pdu.Length + 1] = (byte)(crc >> 8);
            lock (portLock)
            {
                try
                {
                    serialPort.DiscardInBuffer();
                    serialPort.Write(frame, 0, frame.Length);
                    byte[] reply = new byte[replyLength];
                    int got = 0;
                    while (got < replyLength)
                    {
                        got += serialPort.Read(reply, got, replyLength - got);
                        // An exception reply is five bytes: slave, function | 0x80, code, CRC.
                        if (got >= 5 && (reply[1] & 0x80) != 0)
                        {
                            replyLength = 5;
                            break;
                        }
                    }
                    ushort replyCrc = Crc16(reply, replyLength - 2);
                    if (reply[replyLength - 2] != (byte)replyCrc || reply[replyLength - 1] != (byte)(replyCrc >> 8))
                        ls.ErrMsg = "通讯校验错误";
                    else if (reply[0] != SlaveId || reply[1] != pdu[1])
                        ls.ErrMsg = "设备异常应答: " + reply[2];
                    else
                        return reply;
                }
                catch (TimeoutException)
                {
                    ls.ErrMsg = "通讯超时";
                }
                catch (Exception ex)
                {
                    ls.ErrMsg = ex.Message;
                }
                return null;
            }
        }

        /// <summary>CRC-16/Modbus of the first length bytes (polynomial 0xA001, start 0xFFFF).</summary>
        private static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
        #endregion
    }
}
