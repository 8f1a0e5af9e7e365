/*
 * Connects to a laser device over a serial port using Modbus RTU, and mirrors the device's
 * registers into the shared LaserController that the window binds to. After a connect, a
 * background worker loops: it waits on manualReset, writes every request that the UI has flagged,
 * reads the register block back into the readings, and sleeps CommDelay. Every exchange goes
 * through Request, which adds the CRC, holds portLock for the whole request and reply, and returns
 * null with ErrMsg set on any failure. A caller that gets a failure keeps its flag set, so the
 * same write is tried again on the next pass. The login result decides which tabs are visible.
 * Power and reset commands start a countdown on the dispatcher thread.
 */
namespace ralletia
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑. Holds the one LaserController and the serial port that every
    /// page and window talks to the device through.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static and shared across threads: the poll worker writes readings into it from its own
        /// thread, and the window uses it as DataContext.
        /// </summary>
        public static LaserController ls = new LaserController();
        /// <summary>
        /// Only PortName and the two timeouts are set in this class, so the 9600 8N1 framing comes
        /// from SerialPort's defaults.
        /// </summary>
        public static SerialPort serialPort = new SerialPort();   // 9600 8N1
        public static int RetryTimes = 0;                          // 登录失败次数
        /// <summary>
        /// Moves from ssModeStart (set by SelfTest on the UI thread) to ssModeWait and then to
        /// ssModeDone, advanced only by CarryRequests on the poll worker.
        /// </summary>
        public static LsrSelfTestStep m_lsrSelfTestStep = LsrSelfTestStep.ssModeOff;
        /// <summary>
        /// muSet while a move's writes are in progress; it goes back to muIdle only once the
        /// command register has been written, so a failed write leaves it at muSet.
        /// </summary>
        public static MoveUpdate m_muSet = MoveUpdate.muIdle;
        // Reset pauses the poll worker (pause button, optimizers); Set lets it go on.
        public static ManualResetEvent manualReset = new ManualResetEvent(true);

        // One request and its reply at a time: the poll worker and the optimizers share the port.
        private static readonly object portLock = new object();
        /// <summary>
        /// Every request is addressed to slave 1, and Request rejects any reply whose first byte is
        /// a different slave.
        /// </summary>
        private const byte SlaveId = 1;
        /// <summary>
        /// A new worker is created on each connect, and the field stays null until the first one,
        /// which is why Window_Closing checks it.
        /// </summary>
        private BackgroundWorker bkgPoll;

        public MainWindow()
        {
            InitializeComponent();
            // OpenParam runs before DataContext is set, so the bindings first read the loaded
            // parameters.
            ls.OpenParam();
            DataContext = ls;
            // With these timeouts, a missing reply makes SerialPort.Read throw a TimeoutException
            // after 500 ms, which Request turns into the timeout message.
            serialPort.ReadTimeout = 500;
            serialPort.WriteTimeout = 500;
            cmbPort.ItemsSource = SerialPort.GetPortNames();
            cmbPort.SelectedIndex = 0;
        }

        private void CmbPort_DropDownOpened(object sender, EventArgs e)
        {
            // The list is refreshed each time the drop-down opens, so ports attached after
            // start-up also appear.
            cmbPort.ItemsSource = SerialPort.GetPortNames();
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (serialPort.IsOpen)
            {
                // CancelAsync only sets CancellationPending; the worker stops at its next check in
                // BkgPoll_DoWork.
                bkgPoll.CancelAsync();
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
                // A fresh worker is needed each time because the previous one was cancelled; if
                // that old worker is still paused on manualReset, it ends on its own flag once
                // released.
                bkgPoll = new BackgroundWorker();
                bkgPoll.WorkerSupportsCancellation = true;
                bkgPoll.DoWork += new DoWorkEventHandler(BkgPoll_DoWork);
                bkgPoll.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // If Open fails (for example the port is busy or the name is empty), the message
                // goes to ErrMsg and no worker is started.
                ls.ErrMsg = ex.Message;
            }
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            WinLogin winLogin = new WinLogin();
            winLogin.Title = "User Login";
            winLogin.Owner = this;
            winLogin.ShowDialog();
            // ShowDialog returns only after the login window closes, so ShowTabs sees ls.UserLevel
            // as it stands at that moment.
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
                // A width of 400 shows a tab and 0 collapses it. For example, ulEng gives User
                // 400, Eng 400, Dev 0 and selection 1, while ulSu also gives Dev 400.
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
                // Only one of Upg and Opti gets width 800. ulUpg selects index 3 and ulOpti
                // selects index 4.
                ls.tabItemUpgWidth = (ushort)(upg ? 800 : 0); ls.tabItemOptiWidth = (ushort)(upg ? 0 : 800);
                ls.LeftTabControlSel = (ushort)(upg ? 3 : 4);
            }
        }

        /// <summary>
        /// Starts the self test; the poll worker carries it to the device and follows its progress.
        /// </summary>
        public static void SelfTest()
        {
            // This only records the request: the write to register 111 happens on the poll
            // worker's next pass, so the UI thread never touches the port here.
            m_lsrSelfTestStep = LsrSelfTestStep.ssModeStart;
            // Resets the progress that the new WinStartup shows; CarryRequests then fills it from
            // register 112.
            ls.StartupStep = 0;
            new WinStartup().Show();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stays null when the user never connected.
            if (bkgPoll != null)
                bkgPoll.CancelAsync();
            if (serialPort.IsOpen)
                serialPort.Close();
        }

        #region 通讯线程
        /// <summary>
        /// While connected: wait while paused, carry out the pending requests, read the device,
        /// sleep CommDelay. Each worker checks its own cancellation, so a worker still paused after
        /// a disconnect ends once it is released.
        /// </summary>
        private void BkgPoll_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            while (!worker.CancellationPending)
            {
                // Blocks for as long as manualReset is in the reset state, which is how the pause
                // button and the optimizers stop polling.
                manualReset.WaitOne();
                // Checked a second time because a disconnect may have arrived while the worker was
                // paused.
                if (worker.CancellationPending)
                    break;
                CarryRequests();
                ReadDevice();
                Thread.Sleep(ls.CommDelay);
            }
        }

        /// <summary>
        /// Writes value (already scaled to the register's unit) when flag is set, and clears the flag
        /// only when the write went through.
        /// </summary>
        private static void WriteFlag(ref bool flag, ushort addr, double value)
        {
            if (!flag)
                return;
            // Math.Round uses round-half-to-even, so a scaled 2.5 becomes 2 and 3.5 becomes 4. A
            // value such as Tk1SetW 25.5 scaled by 10 becomes 255.
            ushort[] val = { (ushort)Math.Round(value) };
            // On failure the flag stays set, so the same write is sent again on the next pass with
            // whatever value is current then.
            if (WriteRegs(addr, ref val))
                flag = false;
        }

        /// <summary>
        /// A motor command to 110, after the pulse count of a row (56) or column (57) move;
        /// pulseAddr 0 writes no count. m_muSet stays muSet until the command is written.
        /// </summary>
        private static void Move(ref bool flag, ushort command, ushort pulseAddr, ushort pulses)
        {
            if (!flag)
                return;
            m_muSet = MoveUpdate.muSet;
            ushort[] pul = { pulses };
            ushort[] cmd = { command };
            // The pulse count goes out before the command. Short-circuiting means a failed count
            // write sends no command, and because the flag stays set, both writes are repeated on
            // the next pass.
            if ((pulseAddr == 0 || WriteRegs(pulseAddr, ref pul)) && WriteRegs(110, ref cmd))
            {
                flag = false;
                m_muSet = MoveUpdate.muIdle;
            }
        }

        /// <summary>
        /// A clear of Timer1 (codes at 120, command 1), Timer2 (124, 2) or Tamper (128, 3).
        /// </summary>
        private static void Clear(ref VerifyCodeState state, ushort[] code, ushort codeAddr, ushort command, string name)
        {
            if (state != VerifyCodeState.WaitforWriteDone)
                return;
            ushort[] cmd = { command };
            // The code registers, as many as code has, are written before command 132; a failed
            // code write skips the command, and the state stays WaitforWriteDone for a retry.
            if (WriteRegs(codeAddr, ref code) && WriteRegs(132, ref cmd))
            {
                state = VerifyCodeState.Initial;
                ls.AlmMsgLst.Add(new AlarmMessage() { Message = name + " cleared", Appeared = DateTime.Now });
            }
        }

        /// <summary>
        /// Each pending item is its own request, issued in this fixed order within one pass, so an
        /// item that appears earlier in the method reaches the device first.
        /// </summary>
        private void CarryRequests()
        {
            // Power on/off (1) and reset (5) are followed by the startup countdown.
            if (ls.SetPwr != 0)
            {
                ushort[] pwr = { ls.PwrW };
                if (WriteRegs(1, ref pwr))
                {
                    ls.SetPwr = 0;
                    // StartCountdown creates a window and a DispatcherTimer, so it must run on the
                    // UI thread; BeginInvoke queues it there without blocking the worker.
                    Dispatcher.BeginInvoke(new Action(StartCountdown));
                }
            }
            if (ls.SetRst)
            {
                WriteFlag(ref ls.SetRst, 5, 1);
                // WriteFlag clears SetRst only when the write succeeded, so checking the flag
                // again tells whether the reset went through.
                if (!ls.SetRst)
                    Dispatcher.BeginInvoke(new Action(StartCountdown));
            }

            // Switches: each writes the inverse of its reading.
            WriteFlag(ref ls.SetDio, 2, ls.Dio ? 0 : 1);
            WriteFlag(ref ls.SetQs, 3, ls.Qs ? 0 : 1);
            WriteFlag(ref ls.SetSht, 4, ls.Sht ? 0 : 1);
            WriteFlag(ref ls.SetMode, 6, ls.Mode ? 0 : 1);
            WriteFlag(ref ls.SetQsExt, 12, ls.QsExt ? 0 : 1);

            WriteFlag(ref ls.SetFps, 7, ls.FpsW);
            WriteFlag(ref ls.SetFpl, 8, ls.FplW);
            // The frequency is sent in hundredths, so 10.5 becomes 1050; ReadDevice divides
            // register 9 by 100 to get it back.
            WriteFlag(ref ls.SetPrfW, 9, ls.PrfW * 100);
            WriteFlag(ref ls.SetLumRW, 10, ls.LumRW);
            WriteFlag(ref ls.SetExtMode, 11, ls.ExtModeW);
            WriteFlag(ref ls.SetIndicMode, 13, ls.IndicModeW);
            WriteFlag(ref ls.SetIdiW, 14, ls.IdiW * 100);
            WriteFlag(ref ls.SetPwmPowerRatio, 15, ls.PwmPRW * 10);
            WriteFlag(ref ls.SetPwmW, 16, ls.PwmW * 1000);

            // The tank temperatures need the verify code (61476..61479) first.
            if (ls.SetVerifyCode)
            {
                // Writes CtVerifyCode.Length registers starting at 61476. When it fails,
                // SetVerifyCode stays set and the write is retried next pass.
                if (WriteRegs(61476, ref ls.CtVerifyCode))
                {
                    ls.SetVerifyCode = false;
                    ls.IsCodeUpdated = true;
                }
            }
            // These writes do not check SetVerifyCode; when both are pending in one pass, the code
            // is simply sent first because it comes first in the method.
            WriteFlag(ref ls.SetTk1SetW, 17, ls.Tk1SetW * 10);
            WriteFlag(ref ls.SetTk2SetW, 18, ls.Tk2SetW * 10);

            WriteFlag(ref ls.SetTlaSetW, 21, ls.TlaSetW * 10);
            WriteFlag(ref ls.SetTldW, 22, ls.TldSetW * 10);
            WriteFlag(ref ls.SetTqswW, 23, ls.TqswSetW * 10);
            WriteFlag(ref ls.SetTqdW, 24, ls.TqdSetW * 10);
            WriteFlag(ref ls.SetTmotW, 25, ls.TmotSetW * 10);
            WriteFlag(ref ls.SetTstartupW, 26, ls.TstartupSetW * 10);
            WriteFlag(ref ls.SetDeviceModeW, 27, ls.DeviceModeW);
            WriteFlag(ref ls.SetRunModeW, 28, ls.RunModeW);
            WriteFlag(ref ls.SetGateMode, 29, ls.GateModeW);
            WriteFlag(ref ls.SetModuSel, 31, ls.ModuSelW);
            WriteFlag(ref ls.SetQDriverModeW, 32, ls.QDriverModeW);
            WriteFlag(ref ls.SetLD_VModeW, 33, ls.LD_VModeW);
            WriteFlag(ref ls.SetQS_TYPEW, 34, ls.QS_TYPEW);
            WriteFlag(ref ls.SetLF_EnableW, 35, ls.LF_EnableW);
            WriteFlag(ref ls.SetEPulseMode, 36, ls.EPulseModeW);
            WriteFlag(ref ls.SetLFREQ, 37, ls.LFREQW * 100);
            WriteFlag(ref ls.SetPWMMode, 38, ls.PWMModeSW * 100);
            WriteFlag(ref ls.SetIndicI1W, 39, ls.IIndicI1W * 100);
            WriteFlag(ref ls.SetIndicI2W, 40, ls.IIndicI2W * 100);
            WriteFlag(ref ls.SetIdiMaxW, 41, ls.IdiMaxW * 100);
            WriteFlag(ref ls.SetIdiAutoW, 42, ls.IdiAutoW * 100);
            WriteFlag(ref ls.SetLD_VSetW, 43, ls.LD_VSetW * 100);
            WriteFlag(ref ls.SetLD_VMaxW, 44, ls.LD_VMaxW * 100);
            WriteFlag(ref ls.SetId2W, 45, ls.Id2W * 100);
            WriteFlag(ref ls.SetId2MaxW, 46, ls.Id2MaxW * 100);
            WriteFlag(ref ls.SetId2AutoW, 47, ls.Id2AutoW * 100);
            WriteFlag(ref ls.SetTld2W, 48, ls.Tld2SetW * 10);
            WriteFlag(ref ls.SetHumidityW, 49, ls.HumiditySetW * 10);
            WriteFlag(ref ls.SetInterLock, 51, 1);
            WriteFlag(ref ls.SetLaserOn, 52, 1);
            // Both flags write register 52. If both are set in the same pass, 1 is written and
            // then 0, so the laser ends off.
            WriteFlag(ref ls.SetLaserOff, 52, 0);
            WriteFlag(ref ls.SetMotorTime, 53, ls.MotorTimeW);
            WriteFlag(ref ls.SetColumnsMax, 54, ls.ColumnsMaxW);
            WriteFlag(ref ls.SetMotorSta, 55, ls.MotorStaW);

            // Temperature limits, 100..107.
            WriteFlag(ref ls.SetTevMinW, 100, ls.TevMinW * 10);
            WriteFlag(ref ls.SetTevMaxW, 101, ls.TevMaxW * 10);
            WriteFlag(ref ls.SetTlaMinW, 102, ls.TlaMinW * 10);
            WriteFlag(ref ls.SetTlaMaxW, 103, ls.TlaMaxW * 10);
            WriteFlag(ref ls.SetTldMinW, 104, ls.TldMinW * 10);
            WriteFlag(ref ls.SetTldMaxW, 105, ls.TldMaxW * 10);
            WriteFlag(ref ls.SetTld2MinW, 106, ls.Tld2MinW * 10);
            WriteFlag(ref ls.SetTld2MaxW, 107, ls.Tld2MaxW * 10);

            // Motor commands to 110.
            Move(ref ls.BMoveF, 1, 56, ls.Pul);
            Move(ref ls.BMoveB, 2, 56, ls.Pul);
            Move(ref ls.BMoveColF, 3, 57, ls.PulCol);
            Move(ref ls.BMoveColB, 4, 57, ls.PulCol);
            Move(ref ls.BMicroMoveF, 5, 56, ls.Pul);
            Move(ref ls.BMicroMoveB, 6, 56, ls.Pul);
            Move(ref ls.BMicroMoveColF, 7, 57, ls.PulCol);
            Move(ref ls.BMicroMoveColB, 8, 57, ls.PulCol);
            // Zeroing sends command 9 alone, because pulseAddr 0 skips the count write.
            Move(ref ls.BMotorZero, 9, 0, 0);

            // Self test: start (111), then follow its progress (112).
            if (m_lsrSelfTestStep == LsrSelfTestStep.ssModeStart)
            {
                ushort[] start = { 1 };
                // Once 1 is written to 111, the state moves to waiting; a failed write leaves it
                // at start, so the start is retried.
                if (WriteRegs(111, ref start))
                    m_lsrSelfTestStep = LsrSelfTestStep.ssModeWait;
            }
            else if (m_lsrSelfTestStep == LsrSelfTestStep.ssModeWait)
            {
                ushort[] step = new ushort[1];
                if (ReadInputRegs(112, ref step))
                {
                    // The device's step is capped at 100 for display, so a reading of 120 shows as
                    // 100 and also ends the wait. A failed read leaves the state at waiting.
                    ls.StartupStep = Math.Min((int)step[0], 100);
                    if (step[0] >= 100)
                    {
                        m_lsrSelfTestStep = LsrSelfTestStep.ssModeDone;
                        ls.AlmMsgLst.Add(new AlarmMessage() { Message = "Self test done", Appeared = DateTime.Now });
                    }
                }
            }

            if (ls.SetReadErrorMemory)
            {
                ushort[] code = new ushort[1];
                // This reads once per request: the flag is cleared only after a successful read.
                if (ReadInputRegs(113, ref code))
                {
                    ls.SetReadErrorMemory = false;
                    ls.ErrorMemory = code[0];
                    ls.AlmMsgLst.Add(new AlarmMessage() { Message = "Error memory: " + code[0], Appeared = DateTime.Now });
                }
            }

            Clear(ref ls.VerifyCodeStateClearTimer1, ls.VerifyCodeClearTimer1, 120, 1, "Timer1");
            Clear(ref ls.VerifyCodeStateClearTimer2, ls.VerifyCodeClearTimer2, 124, 2, "Timer2");
            Clear(ref ls.VerifyCodeStateClearTamper, ls.VerifyCodeClearTamper, 128, 3, "Tamper");

            // Burn runs the whole transfer inside one pass, so polling pauses for its duration. If
            // it returns false with SetBurnning still set, the next pass restarts the transfer
            // from block 0.
            if (ls.SetBurnning && Burn())
                ls.SetBurnning = false;
            if (ls.SetBurnStart)
            {
                ushort[] start = { 1 };
                // The start command is a separate request, sent only when SetBurnStart is set.
                if (WriteRegs(318, ref start))
                {
                    ls.SetBurnStart = false;
                    ls.BurnningMsg.Add(new AlarmMessage() { Message = "启动程序", Appeared = DateTime.Now });
                }
            }
        }

        /// <summary>Packs bytes two to a word, the first in the high byte.</summary>
        private static ushort[] ToWords(byte[] bytes, int offset, int count, int words)
        {
            // Example: bytes 12 34 56 with words 2 give 0x1234 and 0x5600. Copying stops at count,
            // at the end of the array or at 2*words bytes, whichever comes first, and leaves the
            // remaining words at zero.
            ushort[] vals = new ushort[words];
            for (int i = 0; i < count && offset + i < bytes.Length && i < 2 * words; i++)
                vals[i / 2] |= (ushort)(i % 2 == 0 ? bytes[offset + i] << 8 : bytes[offset + i]);
            return vals;
        }

        /// <summary>
        /// Sends the program type (300), the file name (301..316) and the .bin file in 128-byte
        /// blocks: block number to 317, block to 320..383. False when a write failed.
        /// </summary>
        private static bool Burn()
        {
            byte[] file;
            try
            {
                // The file is read again on every call, including retries. A read failure clears
                // SetBurnning so that no retry follows.
                file = File.ReadAllBytes(ls.path);
            }
            catch (Exception ex)
            {
                ls.SetBurnning = false;
                ls.BurnningMsg.Add(new AlarmMessage() { Message = ex.Message, Appeared = DateTime.Now });
                return false;
            }
            ushort[] type = { ls.UpgType };
            // A null name becomes an empty array, which sends 16 zero words; a name longer than 32
            // bytes is cut to 32.
            byte[] name = ls.FileNameToByte ?? new byte[0];
            ushort[] nameWords = ToWords(name, 0, name.Length, 16);
            if (!WriteRegs(300, ref type) || !WriteRegs(301, ref nameWords))
                return false;
            // Rounds up to whole blocks: a 300-byte file gives 3 blocks, and the last one carries
            // 44 bytes followed by zero padding. An empty file sends only the type and the name.
            int blocks = (file.Length + 127) / 128;
            for (int b = 0; b < blocks; b++)
            {
                ushort[] number = { (ushort)b };
                ushort[] block = ToWords(file, b * 128, 128, 64);
                if (!WriteRegs(317, ref number) || !WriteRegs(320, ref block))
                {
                    ls.BurnningMsg.Add(new AlarmMessage() { Message = "烧录失败: " + ls.ErrMsg, Appeared = DateTime.Now });
                    return false;
                }
                // Integer percent: with 3 blocks, BurnStep reads 33, 66 and then 100.
                ls.BurnStep = 100 * (b + 1) / blocks;
                ls.BurnningMsg.Add(new AlarmMessage() { Message = "烧录 " + (b + 1) + "/" + blocks, Appeared = DateTime.Now });
            }
            return true;
        }

        /// <summary>Reads registers 0..57 and the power at 64 into the readings.</summary>
        private static void ReadDevice()
        {
            // One request covers registers 0..57, so the reply is 5 + 2*58 = 121 bytes.
            ushort[] r = new ushort[58];
            // CommOk is overwritten by the power read further down, so in the end it reflects that
            // read; this first result only decides whether the readings are updated.
            ls.CommOk = ReadInputRegs(0, ref r);
            if (ls.CommOk)
            {
                ls.SysSte = r[0];
                ls.Dio = r[2] != 0; ls.Qs = r[3] != 0; ls.Sht = r[4] != 0; ls.Rst = r[5] != 0; ls.Mode = r[6] != 0;
                // The divisors undo the scaling that CarryRequests applies when writing: for
                // example, register 9 holding 1050 gives Prf 10.5.
                ls.Fps = r[7]; ls.Fpl = r[8]; ls.Prf = r[9] / 100f; ls.LumR = r[10]; ls.ExtMode = r[11];
                ls.QsExt = r[12] != 0; ls.IndicMode = r[13]; ls.Idi = r[14] / 100f; ls.PwmPR = r[15] / 10f;
                ls.Pwm = r[16] / 1000f; ls.Tk1Set = r[17] / 10f; ls.Tk2Set = r[18] / 10f;
                ls.Tk1 = r[19] / 10f; ls.Tk2 = r[20] / 10f; ls.TlaSet = r[21] / 10f; ls.TldSet = r[22] / 10f;
                ls.TqswSet = r[23] / 10f; ls.TqdSet = r[24] / 10f; ls.TmotSet = r[25] / 10f; ls.Tstartup = r[26] / 10f;
                ls.DeviceMode = r[27]; ls.RunMode = r[28]; ls.GateMode = r[29]; ls.QSGAMode = r[30];
                ls.ModuSel = r[31]; ls.QDriverMode = r[32]; ls.LD_VMode = r[33]; ls.QS_TYPE = r[34];
                ls.LF_Enable = r[35]; ls.EPulseMode = r[36]; ls.LFREQ = r[37] / 100f; ls.PWMMode = r[38] / 100f;
                ls.IIndicI1 = r[39] / 100f; ls.IIndicI2 = r[40] / 100f; ls.IdiMax = r[41] / 100f; ls.IdiAuto = r[42] / 100f;
                ls.LD_VSet = r[43] / 100f; ls.LD_VMax = r[44] / 100f; ls.Id2 = r[45] / 100f; ls.Id2Max = r[46] / 100f;
                ls.Id2Auto = r[47] / 100f; ls.Tld2Set = r[48] / 10f; ls.HumiditySet = r[49] / 10f; ls.Tld2 = r[50] / 10f;
                ls.MotorTime = r[53]; ls.ColumnsMax = r[54]; ls.MotorSta = r[55];
                // 56 and 57 (Pul, PulCol) are the user's inputs for the next move and stay as typed.
            }
            // Two registers are read from 64, but only the first is used.
            ushort[] power = new ushort[2];
            ls.CommOk = ReadInputRegs(64, ref power);
            if (ls.CommOk)
                ls.Power = power[0] / 100f;
        }

        /// <summary>
        /// After a power or reset command: shows WinStartup and counts DtStartup down to 00:00:00
        /// once a second, StartupStep following from 0 to 100; then PowerS.
        /// </summary>
        private void StartCountdown()
        {
            // The total is captured before any tick, so progress is measured against the starting
            // duration.
            TimeSpan total = ls.DtStartup.TimeOfDay;
            ls.StartupStep = 0;
            new WinStartup().Show();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) =>
            {
                if (ls.DtStartup.TimeOfDay > TimeSpan.Zero)
                    ls.DtStartup = ls.DtStartup.AddSeconds(-1);
                TimeSpan left = ls.DtStartup.TimeOfDay;
                // Example: with DtStartup at 00:00:30 the total is 30 s, and after 3 ticks 27 s
                // are left, so StartupStep = 100*3/30 = 10. A zero total gives 100 on the first
                // tick.
                ls.StartupStep = total > TimeSpan.Zero ? (int)(100 * (total - left).TotalSeconds / total.TotalSeconds) : 100;
                if (left == TimeSpan.Zero)
                {
                    // PowerS is set only once the time left reaches zero, and the timer is stopped
                    // at that point.
                    ls.PowerS = true;
                    timer.Stop();
                }
            };
            timer.Start();
        }
        #endregion

        #region Modbus RTU
        /// <summary>
        /// Function 04: reads vals.Length input registers from addr. False, with ls.ErrMsg set, on
        /// a timeout or a bad reply.
        /// </summary>
        public static bool ReadInputRegs(ushort addr, ref ushort[] vals)
        {
            int n = vals.Length;
            // The reply is slave, function, byte count, 2n data bytes and a 2-byte CRC, which
            // gives 5 + 2n bytes.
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
            // The byte count field that function 16 needs: two bytes per register.
            frame[6] = (byte)(2 * n);
            for (int i = 0; i < n; i++)
            {
                frame[7 + 2 * i] = (byte)(vals[i] >> 8);
                frame[8 + 2 * i] = (byte)vals[i];
            }
            // A normal reply to function 16 is 8 bytes (slave, function, address, count, CRC).
            // Request checks only its CRC, slave and function.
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
            // The CRC goes low byte first, as Modbus RTU sends it.
            frame[pdu.Length] = (byte)crc;
            frame[pdu.Length + 1] = (byte)(crc >> 8);
            // The lock is held from the write until the reply has been read, so a request from
            // another thread cannot interleave its bytes.
            lock (portLock)
            {
                try
                {
                    // Drops stale bytes, such as the late remainder of a reply that timed out
                    // earlier, so they are not taken as the start of this reply.
                    serialPort.DiscardInBuffer();
                    serialPort.Write(frame, 0, frame.Length);
                    byte[] reply = new byte[replyLength];
                    int got = 0;
                    while (got < replyLength)
                    {
                        // Read returns whatever has arrived, at least one byte, or throws
                        // TimeoutException after ReadTimeout; the loop keeps reading until the
                        // expected length is reached.
                        got += serialPort.Read(reply, got, replyLength - got);
                        // An exception reply is five bytes: slave, function | 0x80, code, CRC.
                        if (got >= 5 && (reply[1] & 0x80) != 0)
                        {
                            replyLength = 5;
                            break;
                        }
                    }
                    // The CRC covers every byte except the last two; after an exception reply,
                    // replyLength is 5 here.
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
            // Each byte is XORed into the low end of the CRC and then shifted out bit by bit,
            // applying the reflected polynomial whenever the low bit was 1.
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
