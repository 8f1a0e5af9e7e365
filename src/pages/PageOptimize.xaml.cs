/*
 * Runs a stepwise search over two device temperature setpoints, TK2 first and then TK1, and keeps
 * the setpoint that gives the highest average measured power. It then writes an Excel report and
 * puts the device's other settings back. A button handler starts a BackgroundWorker whose DoWork
 * runs a fixed chain of stages: save the current registers, force a known working state, measure a
 * baseline, step the setpoint up three times and down three times while sampling power, and choose
 * the best point. The stages share state through this class's static arrays and through
 * MainWindow.ls, where a StrOptiPause value of "START" makes each stage return at once. All device
 * access goes through MainWindow.ReadInputRegs and MainWindow.WriteRegs, with fixed sleeps between
 * a write and the read that follows it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using System.ComponentModel;
using System.IO.Ports;
using NPOI.HSSF.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;

namespace ralletia.pages
{
    /// <summary>
    /// PageOptimize.xaml 的交互逻辑
    /// </summary>
    public partial class PageOptimize : Page
    {
        /// <summary>
        /// Each three-element Set/Value pair holds one entry per search step: the setpoint read
        /// back after step i and the mean of that step's six power samples. Index 0 is the step
        /// nearest the baseline and index 2 the farthest.
        /// </summary>
        public static double[] OptimizeTk1UpSet = new double[3];        //+箂1优化设定值
        public static double[] OptimizeTk1DownSet = new double[3];      //-箂1优化设定值
        public static double[] OptimizeTk2UpSet = new double[3];        //+箂2优化设定值
        public static double[] OptimizeTk2DownSet = new double[3];      //-箂2优化设定值
        public static double[] OptimizeTk1UpValue = new double[3];      //+箂1优化实际值
        public static double[] OptimizeTk1DownValue = new double[3];    //-箂1优化实际值
        public static double[] OptimizeTk2UpValue = new double[3];      //+箂2优化实际值
        public static double[] OptimizeTk2DownValue = new double[3];    //-箂2优化实际值

        /// <summary>
        /// Scratch storage for GetMaxAndIndex: only element 0 is written, and it holds the largest
        /// value of the most recent scan.
        /// </summary>
        private static double[] maxAndMin = new double[2];
        /// <summary>
        /// Raw samples for the searches, 3 steps of 6 samples each, so step i uses slots i*6 to
        /// i*6+5. For example, the third step's fourth sample is at 2*6+3 = 15.
        /// </summary>
        public static double[] PowerTk1UpValue = new double[18];        //+箂1优化数据
        public static double[] PowerTk1DownValue = new double[18];      //-箂1优化数据
        public static double[] PowerTk2UpValue = new double[18];        //+箂2优化数据
        public static double[] PowerTk2DownValue = new double[18];      //-箂2优化数据
        /// <summary>
        /// Six baseline power samples taken before each search. When the baseline moves, the
        /// re-search path in SelectTk2OptiR and SelectTk1OptiR overwrites them with the farthest
        /// step's samples.
        /// </summary>
        public static double[] PowerTk1Initial = new double[6];         //箂1初始功率
        public static double[] PowerTk2Initial = new double[6];         //箂2初始功率

        public static double PowerTk1InitialAvg = 0d;                   //箂1初始平均²Ê¹ʨ
        public static double PowerTk2InitialAvg = 0d;                   //箂2初始平均功率
        /// <summary>
        /// Baseline setpoints, both captured in RecordTk2InitPower. The reset stages return to
        /// them, the selection methods write them when no step beats the baseline, and the
        /// re-search path moves them to the farthest step's setpoint.
        /// </summary>
        public static double Tk1InitialTemp;                            //TK1原始温度值
        public static double Tk2InitialTemp;                            //TK2原始温度值
        /// <summary>
        /// Set only in SelectTk1OptiR, from the readback of both setpoints. Optimize shows them in
        /// its confirmation dialog.
        /// </summary>
        public static double Tk1PostTemp;                               //TK1最后的温度值
        public static double Tk2PostTemp;                               //TK2最后的温度值

        /// <summary>
        /// Six power samples taken after both searches. Their mean goes into PostTotalPowerAvg for
        /// the confirmation dialog.
        /// </summary>
        public static double[] PostTotalPower = new double[6];          //优化后的功率
        public static double PostTotalPowerAvg;                         //优设¹µ后的总功率

        /// <summary>
        /// StartOptimize creates a new instance for every run. The button handlers check it for
        /// null and IsBusy before they start another.
        /// </summary>
        public BackgroundWorker bkgOptimize;

        /// <summary>
        /// RecordOriginal saves these device settings before InitParam overwrites them, scaled from
        /// the raw register values. Optimize writes them back whether the result is accepted or
        /// rejected.
        /// </summary>
        public static float PwmOrigin;                                  //原Tkpwm值
        public static float FreqOrigin;                                 //原基频疏ÂÊ值
        public static bool QsExtOrigin;                                 //原外设箂Á·巽
        public static ushort QsModeOrigin;                              //原箂状¬寄存器
        public static ushort GateModeOrigin;

        /// <summary>
        /// Setpoints at the start of the run, from registers 17 and 18 divided by 10. Optimize
        /// writes them back only when the result is rejected or the run was stopped.
        /// </summary>
        public static float Tk1Origin;                                  //原TK1Ω¨值
        public static float Tk2Origin;                                  //原TK2Ω¨值

        /// <summary>
        /// Shared read buffer for every two-register read. A read at 17 returns both setpoints, and
        /// a read at 64 returns the power in element 0. The search stages replace it with a new
        /// array before each setpoint read.
        /// </summary>
        public static ushort[] uaVal = new ushort[2];
        /// <summary>
        /// One-element write buffer reused by every WriteRegs call on this page, so each value must
        /// be placed in it right before its write.
        /// </summary>
        public static ushort[] SetVal = new ushort[1];

        public PageOptimize()
        {
            InitializeComponent();

            // The page's bindings resolve against MainWindow.ls, the same object the stages write
            // Power, setpoints and OptimizeMsg entries into.
            this.DataContext = MainWindow.ls;
        }


        private void StartOptimize()
        {
            // A new worker per run. Cancellation is the only stop signal DoWork polls, and it is
            // checked once per full pass of the loop.
            bkgOptimize = new BackgroundWorker();
            bkgOptimize.WorkerSupportsCancellation = true;
            bkgOptimize.DoWork += new System.ComponentModel.DoWorkEventHandler(BkgOptimize_DoWork);
            bkgOptimize.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BkgOptimize_RunWorkerCompleted);
            // The handlers are attached before RunWorkerAsync, so the completion handler is in
            // place even if the pass ends quickly.
            bkgOptimize.RunWorkerAsync();
        }

        /// <summary>
        /// Runs when DoWork returns, whether the pass finished, was stopped, or ended when
        /// RecordOriginal could not read the device.
        /// </summary>
        private void BkgOptimize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MessageBox.Show("Optimization termination!");
        }

        /// <summary>
        /// Each stage checks StrOptiPause itself, so after a stop the remaining calls in the pass
        /// return early. The loop then ends because CancelAsync has set CancellationPending.
        /// </summary>
        private void BkgOptimize_DoWork(object sender, DoWorkEventArgs e)
        {
            // The order is fixed because each stage uses the setpoints, arrays and averages left
            // by the one before. Optimize cancels the worker at the end of a pass whenever
            // SetOptimize is still true, so the loop normally runs once.
            while (!bkgOptimize.CancellationPending)
            {
                RecordOriginal();               //记录原始值
                InitParam();                    //参数初始化，功率低于2W进入优化过程
                RecordTk2InitPower();           //三次读取TK2功率
                Tk2UpOpti();                    //TK2+优化
                Tk2ResetInitVal();              //TK2重置
                Tk2DownOpti();                  //TK2-优化
                SelectTk2OptiR();               //选择TK2优化结果
                RecordTk1InitPower();           //三次读取TK1功率
                Tk1UpOpti();                    //TK1+优化
                Tk1ResetInitVal();              //TK1重置
                Tk1DownOpti();                  //TK1-优化
                SelectTk1OptiR();               //选择TK1优化结果
                RecordPostPower();              //记录优化后的功率值
                Optimize();
            }
        }

        /// <summary>
        /// Saves the device's current settings so Optimize can restore them. If the read fails, it
        /// stops the run before any register is written.
        /// </summary>
        private void RecordOriginal()
        {
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Record setting value……", Appeared = DateTime.Now });
            Thread.Sleep(1000);
            // Reads 58 registers from address 0 in one call. This covers every index used below;
            // the highest is 30.
            ushort[] StdRedVals = new ushort[58];
            if (!MainWindow.ReadInputRegs(0, ref StdRedVals))
            {
            }
            if (MainWindow.ReadInputRegs(0, ref StdRedVals))
            {
                // Raw registers are integers in fixed units, divided here by 10, 1000 or 100. For
                // example, a raw 452 in register 17 becomes 45.2. Optimize multiplies by the same
                // factors and rounds when it writes the values back.
                Tk1Origin = StdRedVals[17] / 10f;
                Tk2Origin = StdRedVals[18] / 10f;
                PwmOrigin = StdRedVals[16] / 1000f;
                FreqOrigin = StdRedVals[9] / 100f;
                // Any nonzero raw value counts as on. Optimize writes it back as exactly 1, not as
                // the raw value read.
                QsExtOrigin = StdRedVals[12] != 0;
                // The two mode registers are kept as raw values and written back unchanged.
                QsModeOrigin = StdRedVals[30];
                GateModeOrigin = StdRedVals[29];
            }
            else
            {
                // Without the saved values nothing could be put back, so the run stops before
                // InitParam changes the device, and Optimize writes nothing back.
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Comm Error!", Appeared = DateTime.Now });
                MainWindow.ls.SetOptimize = false;
                MainWindow.ls.StrOptiPause = "START";
                MainWindow.manualReset.Set();
                bkgOptimize.CancelAsync();
            }
        }
        /// <summary>
        /// Puts the device into a fixed state for the search and starts every measurement array
        /// from zero. It then picks a value for register 29 from the measured power and writes a
        /// four-word code to registers 61476 to 61479.
        /// </summary>
        private void InitParam()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            // New arrays for every run, so a sample whose read fails stays 0 and lowers its
            // average instead of keeping an earlier run's value. CreateReport reads whatever these
            // fields hold when it runs.
            OptimizeTk1UpSet = new double[3];
            OptimizeTk1DownSet = new double[3];
            OptimizeTk2UpSet = new double[3];
            OptimizeTk2DownSet = new double[3];
            OptimizeTk1UpValue = new double[3];
            OptimizeTk1DownValue = new double[3];
            OptimizeTk2UpValue = new double[3];
            OptimizeTk2DownValue = new double[3];
            PowerTk1UpValue = new double[18];
            PowerTk1DownValue = new double[18];
            PowerTk2UpValue = new double[18];
            PowerTk2DownValue = new double[18];
            PowerTk1Initial = new double[6];
            PowerTk2Initial = new double[6];
            PostTotalPower = new double[6];

            // val2 receives the power read at register 64; only element 0 is used.
            ushort[] val2 = new ushort[2];

            ushort[] data = new ushort[4];
            ushort[] tdval = new ushort[1];       //数据寄存器
            //输入控制箂2输出
            Thread.Sleep(50);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Parameter initialization……", Appeared = DateTime.Now });
            Thread.Sleep(500);
            // Register 16 gets the same value twice, 500 ms apart. In RecordOriginal's
            // divide-by-1000 scaling, 1000 reads as 1.000.
            tdval[0] = 1000;
            MainWindow.WriteRegs(16, ref tdval);
            Thread.Sleep(500);
            tdval[0] = 1000;
            MainWindow.WriteRegs(16, ref tdval);
            Thread.Sleep(500);
            //频率
            tdval[0] = 5000;
            // In the divide-by-100 scaling used for FreqOrigin, 5000 reads as 50.00.
            MainWindow.WriteRegs(9, ref tdval);
            Thread.Sleep(500);
            //QSC
            tdval[0] = 0;
            // Under RecordOriginal's nonzero test, 0 reads back as QsExtOrigin false.
            MainWindow.WriteRegs(12, ref tdval);
            // The 5 s wait lets the power settle before it is sampled for the register 29 decision
            // below.
            Thread.Sleep(5000);
            // If this read fails, ls.Power keeps its previous value, and the test against 2 below
            // uses that value.
            if (MainWindow.ReadInputRegs(64, ref val2))
            {
                MainWindow.ls.Power = val2[0] / 100f;
            }

            //箂状¬
            tdval[0] = 1;
            // Register 30 is written before register 29, and the power reading above is taken
            // before either write.
            MainWindow.WriteRegs(30, ref tdval);
            Thread.Sleep(500);

            // Below 2, the value for register 29 is flipped from the saved one: 0 becomes 1 and
            // anything else becomes 0. At 2 or more, the saved value is written back. For example,
            // a power of 1.5 with GateModeOrigin 0 writes 1.
            if (MainWindow.ls.Power < 2f)
            {
                if (GateModeOrigin == 0)
                    tdval[0] = 1;
                else
                    tdval[0] = 0;
            }
            else
            {
                tdval[0] = GateModeOrigin;
            }
            MainWindow.WriteRegs(29, ref tdval);

            // Waits 8 s after the register 29 write, then reads the power again so MainWindow.ls
            // shows the new level.
            Thread.Sleep(8000);
            if (MainWindow.ReadInputRegs(64, ref val2))
            {
                MainWindow.ls.Power = val2[0] / 100f;
            }
            // CtVerifyCode is cleared, then refilled from the eight ASCII characters of textnum,
            // packed two per 16-bit word.
            Array.Clear(MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
            byte[] date = new byte[8];
            var textnum = "12345670";
            date = (from c in textnum select (byte)c).ToArray();
            // Limits the copy to 8 bytes, the size of the four-word buffer. The string supplies
            // exactly 8.
            int Actuallength = date.Length > 8 ? 8 : date.Length;
            // BlockCopy copies raw bytes in memory order. On a little-endian machine, '1' (0x31)
            // and '2' (0x32) therefore land as the word 0x3231.
            Buffer.BlockCopy(date, 0, data, 0, Actuallength);

            // Swapping each word's two bytes puts the first character in the high byte, so 0x3231
            // becomes 0x3132 and each register holds its two characters in reading order.
            for (int i = 0; i < data.Length; i++)
            {
                byte[] bdata = BitConverter.GetBytes(data[i]);
                Array.Reverse(bdata);
                data[i] = BitConverter.ToUInt16(bdata, 0);
            }
            // Copies as many words as CtVerifyCode holds, starting from index 0 of the four-word
            // buffer.
            Array.Copy(data, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
            // 写代码
            tdval[0] = MainWindow.ls.CtVerifyCode[0];
            // The four words go to the consecutive registers 61476 to 61479, one write each.
            MainWindow.WriteRegs(61476, ref tdval);
            tdval[0] = MainWindow.ls.CtVerifyCode[1];
            MainWindow.WriteRegs(61477, ref tdval);
            tdval[0] = MainWindow.ls.CtVerifyCode[2];
            MainWindow.WriteRegs(61478, ref tdval);
            tdval[0] = MainWindow.ls.CtVerifyCode[3];
            MainWindow.WriteRegs(61479, ref tdval);
            // Raised only after all four writes, whatever each write returned.
            MainWindow.ls.IsCodeUpdated = true;
            Thread.Sleep(500);
        }
        /// <summary>
        /// Waits 20 s, captures both current setpoints as baselines, then takes six power reads 1 s
        /// apart. Their mean goes into PowerTk2InitialAvg.
        /// </summary>
        private void RecordTk2InitPower()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Record intial power……", Appeared = DateTime.Now });
            Thread.Sleep(20000);        //20s
            // Tk1InitialTemp is captured here too, before the TK2 search. TK1's own stages do not
            // capture it again, so it relies on TK1 being unchanged until then.
            Tk2InitialTemp = MainWindow.ls.Tk2Set;     //TK2温度记录下来
            Tk1InitialTemp = MainWindow.ls.Tk1Set;     //TK1温度记录下来
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(1000);
                // A failed read leaves that slot at its previous value, which is 0 after
                // InitParam, and the average still divides by 6.
                if (MainWindow.ReadInputRegs(64, ref uaVal))
                {
                    PowerTk2Initial[i] = MainWindow.ls.Power = uaVal[0] / 100f;
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                }
            }

            double PowerInitialSum = 0d;
            for (int i = 0; i < 6; i++)
            {
                PowerInitialSum += PowerTk2Initial[i];
            }
            // Always divides by 6, matching the six slots filled above.
            PowerTk2InitialAvg = PowerInitialSum / 6d;
        }

        /// <summary>
        /// Steps TK2's setpoint up by 0.2 three times and records the average power at each step.
        /// It runs only when SetTk2UpOptimize is set and clears the flag when it finishes.
        /// </summary>
        private void Tk2UpOpti()
        {
            if (MainWindow.ls.SetTk2UpOptimize)
            {
                for (int i = 0; i < 3; i++)                              //TK2+优化
                {
                    if (MainWindow.ls.StrOptiPause == "START")          //停止优化
                        return;
                    Thread.Sleep(1000);
                    // Each step adds 0.2 to the value read back after the previous write, so the
                    // steps build on each other: from 45.0 the steps are 45.2, 45.4 and 45.6.
                    MainWindow.ls.Tk2SetW = (float)(MainWindow.ls.Tk2Set + 0.2);
                    // Scales by 10 and adds 0.5 before the integer cast, so the value is rounded
                    // to the register's units: 45.2 becomes 452.
                    SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10f + 0.5);
                    // Above 600 raw (60.0) the step is not written. Its slot is marked 60 with
                    // power 0, so it loses to any measured step. Tk2Set changes only after a
                    // write, so once one step is skipped every later step in the loop is skipped
                    // too. For example, from 59.9 the first step already gives 601.
                    if (SetVal[0] <= 600)
                    {
                        MainWindow.WriteRegs(18, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk2 set to " + MainWindow.ls.Tk2SetW.ToString() + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        // A new two-element array is needed because the power reads below leave
                        // their values in the same shared buffer.
                        uaVal = new ushort[2];
                        // Reads registers 17 and 18 together. The step's recorded setpoint is the
                        // device's readback, not the requested value. If the read fails,
                        // OptimizeTk2UpSet[i] stays 0.
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                            OptimizeTk2UpSet[i] = MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                        }
                        //读功率
                        Thread.Sleep(10000);
                        for (int j = 0; j < 6; j++)
                        {
                            Thread.Sleep(1000);

                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                // Sample j of step i goes to slot i*6+j. For example, step 1,
                                // sample 4 goes to slot 10.
                                PowerTk2UpValue[i * 6 + j] = MainWindow.ls.Power = uaVal[0] / 100f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                            }
                        }
                        // Averages exactly that step's six slots, including any left at 0 by a
                        // failed read.
                        double PowerSum = 0;
                        for (int j = 0; j < 6; j++)
                        {
                            PowerSum += PowerTk2UpValue[i * 6 + j];
                        }
                        OptimizeTk2UpValue[i] = PowerSum / 6d;
                    }
                    else
                    {
                        OptimizeTk2UpSet[i] = 60d;
                        OptimizeTk2UpValue[i] = 0d;
                    }
                }
                // Cleared so that a later call skips this search unless SelectTk2OptiR raises the
                // flag again for a re-search.
                MainWindow.ls.SetTk2UpOptimize = false;
            }
        }

        private void Tk2ResetInitVal()
        {
            if (MainWindow.ls.StrOptiPause == "START")          //停止优化
                return;
            // Goes back to the starting point saved by RecordTk2InitPower, so the down search
            // starts from the same base temperature. The 25 s wait covers the larger temperature
            // swing.
            MainWindow.ls.Tk2SetW = (float)Tk2InitialTemp;
            SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10f + 0.5);
            MainWindow.WriteRegs(18, ref SetVal);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk2 set to " + MainWindow.ls.Tk2SetW.ToString() + "℃", Appeared = DateTime.Now });
            Thread.Sleep(25000);
            // Reading the setpoints back sets ls.Tk2Set to the restored base, so Tk2DownOpti steps
            // down from the baseline and not from the last up step.
            if (MainWindow.ReadInputRegs(17, ref uaVal))
            {
                MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                MainWindow.ls.Tk2Set = uaVal[1] / 10f;
            }
        }
        /// <summary>
        /// Works like Tk2UpOpti but steps down by 0.2 three times. A step below 300 raw (30.0) is
        /// not written, and its slot is marked 30 with power 0.
        /// </summary>
        private void Tk2DownOpti()
        {
            if (MainWindow.ls.SetTk2DownOptimize)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (MainWindow.ls.StrOptiPause == "START")
                    {              //停止优化
                        return;
                    }
                    Thread.Sleep(1000);
                    MainWindow.ls.Tk2SetW = (float)(MainWindow.ls.Tk2Set - 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10f + 0.5);
                    // For example, from 30.1 the first step gives about 299 raw. That step and
                    // every later one in the loop are then skipped.
                    if (SetVal[0] >= 300)
                    {
                        MainWindow.WriteRegs(18, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk2 set to " + MainWindow.ls.Tk2SetW.ToString() + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        uaVal = new ushort[2];
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                            // The recorded down setpoint is the device's readback from register
                            // 18, in element 1.
                            OptimizeTk2DownSet[i] = MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                        }
                        Thread.Sleep(10000);
                        for (int j = 0; j < 6; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                PowerTk2DownValue[i * 6 + j] = MainWindow.ls.Power = uaVal[0] / 100f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                            }
                        }
                        double PowerSum = 0;
                        for (int j = 0; j < 6; j++)
                        {
                            PowerSum += PowerTk2DownValue[i * 6 + j];
                        }
                        OptimizeTk2DownValue[i] = PowerSum / 6d;
                    }
                    else
                    {
                        OptimizeTk2DownSet[i] = 30d;
                        OptimizeTk2DownValue[i] = 0d;
                    }
                }
                // Cleared at the end, as in Tk2UpOpti, so only SelectTk2OptiR can trigger another
                // down search.
                MainWindow.ls.SetTk2DownOptimize = false;
            }
        }

        /// <summary>
        /// Chooses TK2's final setpoint from the baseline and the best up and down steps, and
        /// writes it. When the best step is the farthest one, it re-centres the data on that step
        /// and searches again in the same direction.
        /// </summary>
        private void SelectTk2OptiR()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            // Ties keep the lower index, so the nearer step wins. With three elements the result
            // is never -1.
            int upIndex = GetMaxAndIndex(OptimizeTk2UpValue);    //返回大的值以及索引
            int downIndex = GetMaxAndIndex(OptimizeTk2DownValue);

            // The baseline wins ties. For example, with a baseline of 3.20, a best up step of 3.20
            // and a best down step of 3.10, the baseline setpoint is kept.
            if ((PowerTk2InitialAvg >= OptimizeTk2UpValue[upIndex]) && (PowerTk2InitialAvg >= OptimizeTk2DownValue[downIndex]))
            {
                // Rounded like the step writes: 45.0 becomes 450.
                SetVal[0] = (ushort)(Tk2InitialTemp * 10f + 0.5f);
                MainWindow.WriteRegs(18, ref SetVal);
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk2 set to " + MainWindow.ls.Tk2Set.ToString() + "℃", Appeared = DateTime.Now });
            }
            else
            {
                // When the best up and down averages are equal, the up side wins.
                if (OptimizeTk2UpValue[upIndex] >= OptimizeTk2DownValue[downIndex])
                {
                    SetVal[0] = (ushort)(OptimizeTk2UpSet[upIndex] * 10f + 0.5f);
                    MainWindow.WriteRegs(18, ref SetVal);
                    // If the farthest step (index 2) is the best, that direction's flag, cleared
                    // by Tk2UpOpti, is raised again. This sends the code below into another search
                    // in that direction.
                    if (upIndex == 2)
                        MainWindow.ls.SetTk2UpOptimize = true;
                }
                else
                {
                    SetVal[0] = (ushort)(OptimizeTk2DownSet[downIndex] * 10f + 0.5f);
                    MainWindow.WriteRegs(18, ref SetVal);
                    if (downIndex == 2)
                        MainWindow.ls.SetTk2DownOptimize = true;
                }
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk2 set to " + MainWindow.ls.Tk2Set.ToString() + "℃", Appeared = DateTime.Now });
            }

            // Waits 20 s after the final TK2 write, before any re-search and before the TK1 stages
            // start.
            Thread.Sleep(20000);
            if (MainWindow.ls.SetTk2UpOptimize || MainWindow.ls.SetTk2DownOptimize)
            {
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Re-optimize Tk2 temp……", Appeared = DateTime.Now });
                if (MainWindow.ls.SetTk2UpOptimize)
                {
                    // Re-centres the data on the farthest up step. The old baseline and the first
                    // two up steps become the three down entries, so only the up side is measured
                    // again. The order inside the loop matters: the baseline samples are copied
                    // into the down slots before PowerTk2Initial is overwritten.
                    for (int i = 0; i < 6; i++)
                    {
                        PowerTk2DownValue[12 + i] = PowerTk2Initial[i];
                        PowerTk2Initial[i] = PowerTk2UpValue[12 + i];

                        PowerTk2DownValue[i] = PowerTk2UpValue[6 + i];
                        PowerTk2DownValue[6 + i] = PowerTk2UpValue[i];
                    }
                    // Down index i means i+1 steps below the new base, which is the old up step 2.
                    // Old up[1] is one step below it, old up[0] two, and the old baseline three.
                    // With a base of 45.0, the new base is 45.6 and the down setpoints become
                    // 45.4, 45.2 and 45.0.
                    OptimizeTk2DownValue[2] = PowerTk2InitialAvg;
                    OptimizeTk2DownValue[1] = OptimizeTk2UpValue[0];
                    OptimizeTk2DownValue[0] = OptimizeTk2UpValue[1];
                    PowerTk2InitialAvg = OptimizeTk2UpValue[2];

                    // The setpoints move the same way as the averages, so each down entry keeps
                    // its own average.
                    OptimizeTk2DownSet[2] = Tk2InitialTemp;
                    OptimizeTk2DownSet[1] = OptimizeTk2UpSet[0];
                    OptimizeTk2DownSet[0] = OptimizeTk2UpSet[1];
                    Tk2InitialTemp = OptimizeTk2UpSet[2];

                    // Tk2UpOpti steps from ls.Tk2Set, which the readback above set to the written
                    // farthest step. SelectTk2OptiR then chooses again, reusing the shifted down
                    // data. This repeats until the best point is not the farthest step, or the
                    // 60.0 limit turns the new steps into entries with power 0.
                    Tk2UpOpti();
                    SelectTk2OptiR();
                }
                else if (MainWindow.ls.SetTk2DownOptimize)
                {
                    // The same re-centring for a farthest down step. The old baseline and the
                    // first two down steps become the up entries.
                    for (int i = 0; i < 6; i++)
                    {
                        PowerTk2UpValue[12 + i] = PowerTk2Initial[i];
                        PowerTk2Initial[i] = PowerTk2DownValue[12 + i];

                        PowerTk2UpValue[i] = PowerTk2DownValue[6 + i];
                        PowerTk2UpValue[i + 6] = PowerTk2DownValue[i];

                    }
                    // With a base of 45.0 and down steps 44.8, 44.6 and 44.4, the new base is 44.4
                    // and the up setpoints become 44.6, 44.8 and 45.0.
                    OptimizeTk2UpValue[2] = PowerTk2InitialAvg;
                    OptimizeTk2UpValue[1] = OptimizeTk2DownValue[0];
                    OptimizeTk2UpValue[0] = OptimizeTk2DownValue[1];
                    PowerTk2InitialAvg = OptimizeTk2DownValue[2];

                    OptimizeTk2UpSet[2] = Tk2InitialTemp;
                    OptimizeTk2UpSet[1] = OptimizeTk2DownSet[0];
                    OptimizeTk2UpSet[0] = OptimizeTk2DownSet[1];
                    Tk2InitialTemp = OptimizeTk2DownSet[2];

                    // Tk2DownOpti steps down from the readback of the farthest down step, which is
                    // now the base.
                    Tk2DownOpti();
                    SelectTk2OptiR();
                }
            }
        }

        //箂1
        private void RecordTk1InitPower()
        {
            // Takes a new TK1 baseline after the TK2 stages have finished: a 10 s wait, then six
            // reads 1 s apart averaged into PowerTk1InitialAvg. The baseline setpoint was captured
            // earlier, in RecordTk2InitPower.
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Record the current power……", Appeared = DateTime.Now });
            Thread.Sleep(10000);        //10s
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(1000);
                if (MainWindow.ReadInputRegs(64, ref uaVal))
                {
                    PowerTk1Initial[i] = MainWindow.ls.Power = uaVal[0] / 100f;
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                }
            }

            double PowerInitialSum = 0d;
            for (int i = 0; i < 6; i++)
            {
                PowerInitialSum += PowerTk1Initial[i];
            }
            PowerTk1InitialAvg = PowerInitialSum / 6d;
        }

        /// <summary>
        /// Works like Tk2UpOpti but writes register 17. Its readback element 0 updates TK1, and
        /// element 1 refreshes ls.Tk2Set.
        /// </summary>
        private void Tk1UpOpti()
        {
            if (MainWindow.ls.SetTk1UpOptimize)
            {
                for (int i = 0; i < 3; i++)     //TK1+优化
                {
                    if (MainWindow.ls.StrOptiPause == "START")          //停止优化
                        return;
                    Thread.Sleep(1000);
                    MainWindow.ls.Tk1SetW = (float)(MainWindow.ls.Tk1Set + 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10f + 0.5);
                    if (SetVal[0] <= 600)
                    {
                        MainWindow.WriteRegs(17, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk1 set to " + MainWindow.ls.Tk1SetW.ToString() + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        uaVal = new ushort[2];
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            // Here element 0 of the read (register 17) is TK1's recorded step
                            // setpoint. If the read fails, the slot stays 0.
                            OptimizeTk1UpSet[i] = MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                            MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                        }
                        //读功率
                        Thread.Sleep(10000);
                        for (int j = 0; j < 6; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                PowerTk1UpValue[i * 6 + j] = MainWindow.ls.Power = uaVal[0] / 100f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                            }
                        }
                        double PowerSum = 0;
                        for (int j = 0; j < 6; j++)
                        {
                            PowerSum += PowerTk1UpValue[i * 6 + j];
                        }
                        OptimizeTk1UpValue[i] = PowerSum / 6d;
                    }
                    else
                    {
                        // The same 60.0 limit as for TK2. Every remaining step is skipped once one
                        // step goes past it.
                        OptimizeTk1UpSet[i] = 60d;
                        OptimizeTk1UpValue[i] = 0d;
                    }
                }
                MainWindow.ls.SetTk1UpOptimize = false;
            }
        }

        /// <summary>
        /// Returns TK1 to Tk1InitialTemp and waits 25 s. The readback puts the restored base into
        /// ls.Tk1Set, so Tk1DownOpti starts stepping from it.
        /// </summary>
        private void Tk1ResetInitVal()
        {
            if (MainWindow.ls.StrOptiPause == "START")          //停止优化
                return;
            MainWindow.ls.Tk1SetW = (float)Tk1InitialTemp;
            SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10f + 0.5);
            MainWindow.WriteRegs(17, ref SetVal);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "TK1 set to " + MainWindow.ls.Tk1SetW.ToString() + "℃", Appeared = DateTime.Now });
            Thread.Sleep(25000);
            if (MainWindow.ReadInputRegs(17, ref uaVal))
            {
                MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                MainWindow.ls.Tk2Set = uaVal[1] / 10f;
            }

        }
        /// <summary>
        /// Works like Tk2DownOpti on register 17, with the same 30.0 lower limit.
        /// </summary>
        private void Tk1DownOpti()
        {
            if (MainWindow.ls.SetTk1DownOptimize)
            {
                for (int i = 0; i < 3; i++)     //TK1-优化
                {
                    if (MainWindow.ls.StrOptiPause == "START")
                    {          //停止优化
                        return;
                    }
                    Thread.Sleep(1000);
                    MainWindow.ls.Tk1SetW = (float)(MainWindow.ls.Tk1Set - 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10f + 0.5);
                    if (SetVal[0] >= 300)
                    {
                        MainWindow.WriteRegs(17, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk1 set to " + MainWindow.ls.Tk1SetW.ToString() + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        uaVal = new ushort[2];
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            // The recorded setpoint is the readback of register 17, not the
                            // requested value.
                            OptimizeTk1DownSet[i] = MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                            MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                        }
                        //读功率
                        Thread.Sleep(10000);
                        for (int j = 0; j < 6; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                PowerTk1DownValue[i * 6 + j] = MainWindow.ls.Power = uaVal[0] / 100f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                            }
                        }
                        double PowerSum = 0;
                        for (int j = 0; j < 6; j++)
                        {
                            PowerSum += PowerTk1DownValue[i * 6 + j];
                        }
                        OptimizeTk1DownValue[i] = PowerSum / 6d;
                    }
                    else
                    {
                        OptimizeTk1DownSet[i] = 30d;
                        OptimizeTk1DownValue[i] = 0d;
                    }
                }
                MainWindow.ls.SetTk1DownOptimize = false;
            }
        }

        /// <summary>
        /// Works like SelectTk2OptiR for TK1. Its readbacks also fill Tk1PostTemp and Tk2PostTemp,
        /// which Optimize shows in its dialog.
        /// </summary>
        private void SelectTk1OptiR()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            int upIndex = GetMaxAndIndex(OptimizeTk1UpValue);    //返回大的值以及索引
            int downIndex = GetMaxAndIndex(OptimizeTk1DownValue);
            if ((PowerTk1InitialAvg >= OptimizeTk1UpValue[upIndex]) && (PowerTk1InitialAvg >= OptimizeTk1DownValue[downIndex]))
            {
                SetVal[0] = (ushort)(Tk1InitialTemp * 10f + 0.5f);
                MainWindow.WriteRegs(17, ref SetVal);
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    // Both post values come from one read of registers 17 and 18. If the read
                    // fails, they keep their earlier values.
                    Tk1PostTemp = MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                    Tk2PostTemp = MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk1 set to " + MainWindow.ls.Tk1Set.ToString() + "℃", Appeared = DateTime.Now });
            }
            else
            {
                if (OptimizeTk1UpValue[upIndex] >= OptimizeTk1DownValue[downIndex])
                {
                    SetVal[0] = (ushort)(OptimizeTk1UpSet[upIndex] * 10f + 0.5f);
                    MainWindow.WriteRegs(17, ref SetVal);
                    if (upIndex == 2)
                        MainWindow.ls.SetTk1UpOptimize = true;
                }
                else
                {
                    SetVal[0] = (ushort)(OptimizeTk1DownSet[downIndex] * 10f + 0.5f);
                    MainWindow.WriteRegs(17, ref SetVal);
                    if (downIndex == 2)
                        MainWindow.ls.SetTk1DownOptimize = true;
                }
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    Tk1PostTemp = MainWindow.ls.Tk1Set = uaVal[0] / 10f;
                    Tk2PostTemp = MainWindow.ls.Tk2Set = uaVal[1] / 10f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Tk1 set to " + MainWindow.ls.Tk1Set.ToString() + "℃", Appeared = DateTime.Now });
            }
            // Waits only 1 s here, compared with 20 s in SelectTk2OptiR. After the last choice,
            // RecordPostPower's 10 s wait is what lets the power settle.
            Thread.Sleep(1000);
            if (MainWindow.ls.SetTk1UpOptimize || MainWindow.ls.SetTk1DownOptimize)
            {
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Re-optimize Tk1 temp……", Appeared = DateTime.Now });
                if (MainWindow.ls.SetTk1UpOptimize)
                {
                    // The same re-centring as for TK2. The baseline samples are copied into the
                    // down slots before PowerTk1Initial is overwritten.
                    for (int i = 0; i < 6; i++)
                    {
                        PowerTk1DownValue[12 + i] = PowerTk1Initial[i];
                        PowerTk1Initial[i] = PowerTk1UpValue[12 + i];

                        PowerTk1DownValue[i] = PowerTk1UpValue[6 + i];
                        PowerTk1DownValue[6 + i] = PowerTk1UpValue[i];
                    }
                    // With a base of 45.0 and up steps 45.2, 45.4 and 45.6, the new base is 45.6
                    // and the down setpoints become 45.4, 45.2 and 45.0.
                    OptimizeTk1DownValue[2] = PowerTk1InitialAvg;
                    OptimizeTk1DownValue[1] = OptimizeTk1UpValue[0];
                    OptimizeTk1DownValue[0] = OptimizeTk1UpValue[1];
                    PowerTk1InitialAvg = OptimizeTk1UpValue[2];

                    OptimizeTk1DownSet[2] = Tk1InitialTemp;
                    OptimizeTk1DownSet[1] = OptimizeTk1UpSet[0];
                    OptimizeTk1DownSet[0] = OptimizeTk1UpSet[1];
                    Tk1InitialTemp = OptimizeTk1UpSet[2];

                    // The recursion continues until the best point is not the farthest step. Each
                    // level updates Tk1PostTemp again.
                    Tk1UpOpti();
                    SelectTk1OptiR();
                }
                else if (MainWindow.ls.SetTk1DownOptimize)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        PowerTk1UpValue[12 + i] = PowerTk1Initial[i];
                        PowerTk1Initial[i] = PowerTk1DownValue[12 + i];

                        PowerTk1UpValue[i] = PowerTk1DownValue[6 + i];
                        PowerTk1UpValue[i + 6] = PowerTk1DownValue[i];

                    }
                    OptimizeTk1UpValue[2] = PowerTk1InitialAvg;
                    OptimizeTk1UpValue[1] = OptimizeTk1DownValue[0];
                    OptimizeTk1UpValue[0] = OptimizeTk1DownValue[1];
                    PowerTk1InitialAvg = OptimizeTk1DownValue[2];

                    OptimizeTk1UpSet[2] = Tk1InitialTemp;
                    OptimizeTk1UpSet[1] = OptimizeTk1DownSet[0];
                    OptimizeTk1UpSet[0] = OptimizeTk1DownSet[1];
                    Tk1InitialTemp = OptimizeTk1DownSet[2];

                    Tk1DownOpti();
                    SelectTk1OptiR();
                }
            }

        }
        /// <summary>
        /// Records the power after both searches: a 10 s wait, then six reads 1 s apart averaged
        /// into PostTotalPowerAvg.
        /// </summary>
        private void RecordPostPower()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Record the current power……", Appeared = DateTime.Now });
            // Each failed read leaves its slot at 0, as set by InitParam.
            Thread.Sleep(10000);
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(1000);
                if (MainWindow.ReadInputRegs(64, ref uaVal))
                {
                    PostTotalPower[i] = MainWindow.ls.Power = uaVal[0] / 100f;
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Power is " + MainWindow.ls.Power.ToString(), Appeared = DateTime.Now });
                }
            }
            double PowerPostSum = 0d;
            for (int i = 0; i < 6; i++)
            {
                PowerPostSum += PostTotalPower[i];
            }
            PostTotalPowerAvg = PowerPostSum / 6d;
        }

        /// <summary>
        /// Runs a full search again for each setpoint whose up or down flag is still set, using its
        /// current setpoint as the new baseline.
        /// </summary>
        private void SecondOptimize()
        {
            if (MainWindow.ls.StrOptiPause == "START")
                return;
            if (MainWindow.ls.SetTk2UpOptimize || MainWindow.ls.SetTk2DownOptimize)
            {
                // The baseline is taken from the current setpoint, not from the first run's value,
                // so the search starts where the last choice left it.
                Tk2InitialTemp = MainWindow.ls.Tk2Set;     //原始温度
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Re-optimize Tk2 temp……", Appeared = DateTime.Now });
                RecordTk2InitPower();           //需要重新记录功率
                Tk2UpOpti();                    //TK2+优化
                Tk2ResetInitVal();              //TK2重置
                Tk2DownOpti();                  //TK2-优化
                SelectTk2OptiR();               //选择TK2优化结果
                // When TK1 also has a search pending, the final power is recorded after that
                // search instead, so it reflects both setpoints.
                if (!MainWindow.ls.SetTk1UpOptimize && !MainWindow.ls.SetTk1DownOptimize)
                    RecordPostPower();          //记录优化后的功率值  
            }
            if (MainWindow.ls.SetTk1UpOptimize || MainWindow.ls.SetTk1DownOptimize)
            {
                Tk1InitialTemp = MainWindow.ls.Tk1Set;     //原始温度
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Re-optimize Tk1 temp……", Appeared = DateTime.Now });
                RecordTk1InitPower();           //需要重新记录功率
                Tk1UpOpti();                    //TK1+优化
                Tk1ResetInitVal();              //TK1重置
                Tk1DownOpti();                  //TK1-优化
                SelectTk1OptiR();               //选择TK1优化结果
                RecordPostPower();              //记录优化后的功率值
            }
        }

        /// <summary>
        /// Ends a pass. It writes the report, asks whether to keep the tuned setpoints, restores
        /// the other registers, and cancels the worker.
        /// </summary>
        private void Optimize()
        {
            bool stopped = MainWindow.ls.StrOptiPause == "START";          //停止优化
            // A stopped run writes no report, so an earlier report of the day is kept.
            if (!stopped && MainWindow.ls.SetOptimize)
                CreateReport(6);
            if (MainWindow.ls.SetOptimize)
            {
                // Choosing No, or a stopped run, puts both temperatures back to their saved
                // values. Choosing Yes keeps the tuned temperatures. In both cases the other
                // registers changed by InitParam are restored and the worker is cancelled.
                if (stopped || MessageBox.Show("Tk1 temp is " + Tk1PostTemp.ToString("0.0") + ",Tk2 temp is " + Tk2PostTemp.ToString("0.0") + ",Power is " + PostTotalPowerAvg.ToString("0.00") + "\r\nPlease confirm whether to use！", "Result", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    // Writes back the setpoints saved by RecordOriginal, rounded to register
                    // units: 45.2 becomes 452.
                    SetVal[0] = (ushort)(Tk1Origin * 10f + 0.5);
                    MainWindow.WriteRegs(17, ref SetVal);
                    Thread.Sleep(500);
                    SetVal[0] = (ushort)(Tk2Origin * 10f + 0.5);
                    MainWindow.WriteRegs(18, ref SetVal);
                    Thread.Sleep(500);
                    // 0.5 is added before the cast, as for the temperatures, so the value is
                    // rounded and not cut off.
                    SetVal[0] = (ushort)(PwmOrigin * 1000f + 0.5);
                    MainWindow.WriteRegs(16, ref SetVal);
                    SetVal[0] = (ushort)(FreqOrigin * 100f + 0.5);
                    MainWindow.WriteRegs(9, ref SetVal);
                    // Written back as exactly 0 or 1, whatever nonzero value was read.
                    SetVal[0] = 0;
                    if (QsExtOrigin)
                    {
                        SetVal[0] = 1;
                    }
                    MainWindow.WriteRegs(12, ref SetVal);
                    SetVal[0] = QsModeOrigin;
                    MainWindow.WriteRegs(30, ref SetVal);
                    SetVal[0] = GateModeOrigin;
                    MainWindow.WriteRegs(29, ref SetVal);
                    // Both branches end with these four steps. Clearing SetOptimize keeps later
                    // passes from reaching this code, "START" makes any remaining stages return,
                    // and CancelAsync ends the DoWork loop.
                    MainWindow.ls.SetOptimize = false;
                    MainWindow.ls.StrOptiPause = "START";
                    MainWindow.manualReset.Set();
                    bkgOptimize.CancelAsync();
                }
                else
                {
                    // When the result is accepted, the setpoints stay where SelectTk1OptiR left
                    // them, and only the other registers changed by InitParam are restored.
                    Thread.Sleep(500);
                    SetVal[0] = (ushort)(PwmOrigin * 1000f + 0.5);
                    MainWindow.WriteRegs(16, ref SetVal);
                    SetVal[0] = (ushort)(FreqOrigin * 100f + 0.5);
                    MainWindow.WriteRegs(9, ref SetVal);
                    SetVal[0] = 0;
                    if (QsExtOrigin)
                    {
                        SetVal[0] = 1;
                    }
                    MainWindow.WriteRegs(12, ref SetVal);
                    SetVal[0] = QsModeOrigin;
                    MainWindow.WriteRegs(30, ref SetVal);
                    SetVal[0] = GateModeOrigin;
                    MainWindow.WriteRegs(29, ref SetVal);
                    MainWindow.ls.SetOptimize = false;
                    MainWindow.ls.StrOptiPause = "START";
                    MainWindow.manualReset.Set();
                    bkgOptimize.CancelAsync();
                }
            }
        }


        /// <summary>
        /// Returns the index of the first largest element, or -1 for an empty input. For example,
        /// [3.1, 3.4, 3.4] gives 1, because only a strictly larger value moves the index.
        /// </summary>
        private int GetMaxAndIndex(params double[] Opti)
        {
            int index = -1;
            // The scan starts from element 0, so an array whose elements are all 0 returns index
            // 0.
            if (Opti.Length != 0)
            {
                maxAndMin[0] = Opti[0];
                index = 0;
                for (int i = 0; i < Opti.Length; i++)
                {
                    if (maxAndMin[0] < Opti[i])
                    {
                        index = i;
                        maxAndMin[0] = Opti[i];
                    }

                }
            }
            return index;
        }

        /// <summary>
        /// Builds the report sheet. count is the number of samples per step: they fill columns 2 to
        /// count+1, and the average goes in column 2+count. The sample loops read 3*count entries
        /// from 18-slot arrays, so count cannot exceed 6.
        /// </summary>
        private void CreateReport(int count)
        {
            IWorkbook wb = new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("优化记录");
            ICellStyle style = wb.CreateCellStyle();
            style.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Times New Roman";
            font.Underline = FontUnderlineType.Single;
            style.SetFont(font);

            // Row 2 holds the model at column 0 and the serial number at column 2.
            ICell cell = sheet.CreateRow(2).CreateCell(0);
            XSSFRichTextString RichString = new XSSFRichTextString("Model: " + MainWindow.ls.ProductType);
            IFont d1 = wb.CreateFont();
            d1.FontHeightInPoints = 12;
            d1.FontName = "Times New Roman";
            RichString.ApplyFont(0, 6 + MainWindow.ls.ProductType.Length, d1);
            IFont d2 = wb.CreateFont();
            d2.Underline = FontUnderlineType.Single;
            d2.FontHeightInPoints = 12;
            d2.FontName = "Times New Roman";
            // The second font covers exactly the value after the 7-character "Model: " label and
            // overrides the first font over that span, so only the value is underlined.
            RichString.ApplyFont(7, 7 + MainWindow.ls.ProductType.Length, d2);
            cell.SetCellValue(RichString);

            // The serial cell is added to the row created above, so GetRow(2) finds it.
            cell = sheet.GetRow(2).CreateCell(2);
            RichString = new XSSFRichTextString("Series No: " + MainWindow.ls.SerialNum);
            IFont d3 = wb.CreateFont();
            d3.FontHeightInPoints = 12;
            d3.FontName = "Times New Roman";
            RichString.ApplyFont(0, 10 + MainWindow.ls.SerialNum.Length, d3);
            IFont d4 = wb.CreateFont();
            d4.Underline = FontUnderlineType.Single;
            d4.FontHeightInPoints = 12;
            d4.FontName = "Times New Roman";
            // "Series No: " is 11 characters, so the underline starts at index 11 and covers only
            // the serial number.
            RichString.ApplyFont(11, 11 + MainWindow.ls.SerialNum.Length, d4);
            cell.SetCellValue(RichString);

            // Rows 3 and 11 are heading rows above the TK1 and TK2 blocks. d3 is reused, so its
            // settings apply to each rich string it is applied to.
            cell = sheet.CreateRow(3).CreateCell(1);
            RichString = new XSSFRichTextString("二倍频: ");
            d3.FontHeightInPoints = 12;
            d3.FontName = "Times New Roman";
            RichString.ApplyFont(0, 4, d3);
            cell.SetCellValue(RichString);

            cell = sheet.CreateRow(11).CreateCell(1);
            RichString = new XSSFRichTextString("三倍频: ");
            RichString.ApplyFont(0, 4, d3);
            cell.SetCellValue(RichString);

            // Header row 3 numbers the sample columns. With count 6, columns 2 to 7 are labelled 1
            // to 6 and the average heading goes in column 8.
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellhead = sheet.GetRow(3).CreateCell(i);
                cellhead.SetCellValue(i - 1);
            }
            ICell cellAve = sheet.GetRow(3).CreateCell(2 + count);
            XSSFRichTextString RichStringAve = new XSSFRichTextString("平均值");
            RichStringAve.ApplyFont(0, 3, d3);
            cellAve.SetCellValue(RichStringAve);

            // Up step i1 goes to row 6 - i1, so step 0 is in row 6 and the farthest step in row 4.
            // With the baseline in row 7 and the down steps in rows 8 to 10, column 1 runs from
            // the highest setpoint at the top to the lowest at the bottom.
            int i1 = 0;
            for (int i = 6; i > 3; i--)
            {
                ICell celltk1 = sheet.CreateRow(i).CreateCell(1);
                // Formatting to one decimal and parsing back rounds the stored number. For
                // example, 45.24 is stored as 45.2.
                celltk1.SetCellValue(Convert.ToDouble(OptimizeTk1UpSet[i1].ToString("0.0")));
                i1 += 1;
            }

            i1 = 0;
            // i1 keeps counting through the three loops, over slots 0 to 17. With count 6, row 6
            // gets step 0's samples, row 5 step 1's, and row 4 step 2's.
            for (int i2 = 2; i2 < (2 + count); i2++)
            {
                ICell cellData = sheet.GetRow(6).CreateCell(i2);
                cellData.SetCellValue(PowerTk1UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i2 = 2; i2 < (2 + count); i2++)
            {
                ICell cellData = sheet.GetRow(5).CreateCell(i2);
                cellData.SetCellValue(PowerTk1UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i2 = 2; i2 < (2 + count); i2++)
            {
                ICell cellData = sheet.GetRow(4).CreateCell(i2);
                cellData.SetCellValue(PowerTk1UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            i1 = 0;
            for (int i = 6; i > 3; i--)
            {
                ICell cellOpt = sheet.GetRow(i).CreateCell(2 + count);
                // The averages and temperatures are stored as numbers rather than text so the chart
                // ranges can read them. The samples are stored as text.
                cellOpt.SetCellValue(Convert.ToDouble(OptimizeTk1UpValue[i1].ToString("0.00")));
                i1 += 1;
            }

            //箂1初始值
            ICell cellT1Temp = sheet.CreateRow(7).CreateCell(1);
            // The baseline setpoint and its average go in row 7, between the up block above and
            // the down block below.
            cellT1Temp.SetCellValue(Convert.ToDouble(Tk1InitialTemp.ToString("0.0")));
            i1 = 0;
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellPInitial = sheet.GetRow(7).CreateCell(i);
                cellPInitial.SetCellValue(PowerTk1Initial[i1].ToString("0.00"));
                i1 += 1;
            }

            ICell cellT1Ave = sheet.GetRow(7).CreateCell(2 + count);
            cellT1Ave.SetCellValue(Convert.ToDouble(PowerTk1InitialAvg.ToString("0.00")));

            i1 = 0;
            // The down steps run downward: step 0 in row 8, the farthest in row 10.
            for (int i = 8; i < 11; i++)
            {
                ICell cellT1 = sheet.CreateRow(i).CreateCell(1);
                cellT1.SetCellValue(Convert.ToDouble(OptimizeTk1DownSet[i1].ToString("0.0")));
                i1 += 1;
            }

            i1 = 0;
            // As in the up block, i1 runs on through the three rows, so each row receives one
            // step's samples.
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(8).CreateCell(i);
                cellData.SetCellValue(PowerTk1DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(9).CreateCell(i);
                cellData.SetCellValue(PowerTk1DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(10).CreateCell(i);
                cellData.SetCellValue(PowerTk1DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            i1 = 0;
            for (int i = 8; i < 11; i++)
            {
                ICell cellOpt = sheet.GetRow(i).CreateCell(2 + count);
                cellOpt.SetCellValue(Convert.ToDouble(OptimizeTk1DownValue[i1].ToString("0.00")));
                i1 += 1;
            }

            // The first chart plots column 8 (the averages) against column 1 (the setpoints) over
            // rows 4 to 10. Both column numbers are fixed, so they line up with the average column
            // only when count is 6.
            IDrawing draw = sheet.CreateDrawingPatriarch();
            // Anchored from column 0, row 25 to column 10, row 35, below the data.
            IClientAnchor anchor = draw.CreateAnchor(0, 0, 0, 0, 0, 25, 10, 35);
            XSSFChart linechart = draw.CreateChart(anchor) as XSSFChart;
            IChartLegend legend = linechart.GetOrCreateLegend();
            legend.Position = LegendPosition.Top;
            ILineChartData<double, double> data = linechart.ChartDataFactory.CreateLineChartData<double, double>();

            IChartAxis bottomAxis = linechart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom);
            bottomAxis.IsVisible = true;    //是否显示坐标轴上的刻度线
            IValueAxis leftAxis = linechart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left);
            leftAxis.Crosses = AxisCrosses.AutoZero;
            leftAxis.IsVisible = true;

            // FromNumericCellRange reads only numeric cells. The setpoints and averages are stored
            // with SetCellValue(double) for this reason.
            IChartDataSource<double> xs1 = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(4, 10, 1, 1));
            IChartDataSource<double> ys1 = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(4, 10, 8, 8));
            var s1 = data.AddSeries(xs1, ys1);
            s1.SetTitle("TK1");
            linechart.Plot(data, bottomAxis, leftAxis);

            // The TK2 block uses the same layout, 8 rows lower: up steps in rows 14 to 12, the
            // baseline in row 15, and down steps in rows 16 to 18.
            i1 = 0;
            for (int j = 14; j > 11; j--)
            {
                ICell cell4 = sheet.CreateRow(j).CreateCell(1);
                cell4.SetCellValue(Convert.ToDouble(OptimizeTk2UpSet[i1].ToString("0.0")));
                i1 += 1;
            }
            i1 = 0;
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(14).CreateCell(i);
                cellData.SetCellValue(PowerTk2UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(13).CreateCell(i);
                cellData.SetCellValue(PowerTk2UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(12).CreateCell(i);
                cellData.SetCellValue(PowerTk2UpValue[i1].ToString("0.00"));
                i1 += 1;
            }

            i1 = 0;
            for (int i = 14; i > 11; i--)
            {
                ICell cellOpt = sheet.GetRow(i).CreateCell(2 + count);
                cellOpt.SetCellValue(Convert.ToDouble(OptimizeTk2UpValue[i1].ToString("0.00")));
                i1 += 1;
            }

            //箂2初始值

            ICell cellT2 = sheet.CreateRow(15).CreateCell(1);
            // Rounded to one decimal and stored as a number, like TK1's baseline setpoint, so
            // CreateChart can read it.
            cellT2.SetCellValue(Convert.ToDouble(Tk2InitialTemp.ToString("0.0")));
            i1 = 0;
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellPInitial = sheet.GetRow(15).CreateCell(i);
                cellPInitial.SetCellValue(PowerTk2Initial[i1].ToString("0.00"));
                i1 += 1;
            }
            ICell cellT2Ave = sheet.GetRow(15).CreateCell(2 + count);
            cellT2Ave.SetCellValue(Convert.ToDouble(PowerTk2InitialAvg.ToString("0.00")));

            i1 = 0;
            // Down step i1 goes to row 16 + i1, mirroring TK1's rows 8 to 10.
            for (int i = 16; i < 19; i++)
            {
                ICell cell4 = sheet.CreateRow(i).CreateCell(1);
                cell4.SetCellValue(Convert.ToDouble(OptimizeTk2DownSet[i1].ToString("0.0")));
                i1 += 1;
            }
            i1 = 0;
            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(16).CreateCell(i);
                cellData.SetCellValue(PowerTk2DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(17).CreateCell(i);
                cellData.SetCellValue(PowerTk2DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            for (int i = 2; i < (2 + count); i++)
            {
                ICell cellData = sheet.GetRow(18).CreateCell(i);
                cellData.SetCellValue(PowerTk2DownValue[i1].ToString("0.00"));
                i1 += 1;
            }

            i1 = 0;
            for (int i = 16; i < 19; i++)
            {
                ICell cellOpt = sheet.GetRow(i).CreateCell(2 + count);
                cellOpt.SetCellValue(Convert.ToDouble(OptimizeTk2DownValue[i1].ToString("0.00")));
                i1 += 1;
            }

            // The second chart is anchored at rows 40 to 50, and CreateChart reads the TK2 rows 12
            // to 18.
            IDrawing draw2 = sheet.CreateDrawingPatriarch();
            IClientAnchor anchor2 = draw2.CreateAnchor(0, 0, 0, 0, 0, 40, 10, 50);
            CreateChart(draw2, sheet, anchor2, "TK2");

            // The output folder is named after the current day and sits under the process's
            // current working directory. It is created if missing.
            String path = System.IO.Directory.GetCurrentDirectory() + "//" + DateTime.Now.ToString("yyyy-MM-dd");
            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // The file name is the trimmed serial number plus the date. FileMode.Create replaces
            // an existing file for the same serial on the same day.
            FileStream file = new FileStream(path + "//" + MainWindow.ls.SerialNum.TrimEnd() + " " + DateTime.Now.ToString("yyyy-MM-dd") + ".xlsx", FileMode.Create);
            wb.Write(file);
            file.Close();
        }

        /// <summary>
        /// Builds the same line chart as the inline TK1 chart, with fixed ranges over rows 12 to
        /// 18: setpoints in column 1 and averages in column 8. Only the series title is passed in.
        /// </summary>
        private static void CreateChart(IDrawing drawing, ISheet sheet, IClientAnchor anchor, string serie1)
        {
            XSSFChart chart = drawing.CreateChart(anchor) as XSSFChart;
            IChartLegend legend = chart.GetOrCreateLegend();
            legend.Position = LegendPosition.Top;

            ILineChartData<double, double> data = chart.ChartDataFactory.CreateLineChartData<double, double>();

            IChartAxis bottomAxis = chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom);
            bottomAxis.IsVisible = true;    //是否显示坐标轴上的刻度线
            IValueAxis leftAxis = chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left);
            leftAxis.Crosses = AxisCrosses.AutoZero;
            leftAxis.IsVisible = true;

            IChartDataSource<double> xs = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(12, 18, 1, 1));
            IChartDataSource<double> ys = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(12, 18, 8, 8));
            var s1 = data.AddSeries(xs, ys);
            s1.SetTitle(serie1);
            chart.Plot(data, bottomAxis, leftAxis);
        }
        /// <summary>
        /// Toggles the run the same way btnOptimize_Click does, but compares and sets StrOptiPause
        /// against its own label strings and does not check the serial port.
        /// </summary>
        private void btnStartOptimize_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.StrOptiPause == "停止")
            {
                bkgOptimize.CancelAsync();
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "请等待……", Appeared = DateTime.Now });
                MainWindow.manualReset.Set();
                MainWindow.ls.StrOptiPause = "开始";
            }
            else if (bkgOptimize != null && bkgOptimize.IsBusy)
            {
                // The stopped worker is still finishing its stage; a second one would drive the
                // device beside it.
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "请等待……", Appeared = DateTime.Now });
            }
            else
            {
                // The worker is started before the flags and label below are set. Its first step,
                // RecordOriginal, sleeps 1 s and checks none of them.
                StartOptimize();
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "开始优化！", Appeared = DateTime.Now });
                MainWindow.manualReset.Reset();
                MainWindow.ls.SetOptimize = true;
                MainWindow.ls.StrOptiPause = "停止";

                MainWindow.ls.SetTk1UpOptimize = true;
                MainWindow.ls.SetTk1DownOptimize = true;
                MainWindow.ls.SetTk2UpOptimize = true;
                MainWindow.ls.SetTk2DownOptimize = true;
            }
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            // Empties the message log that every stage appends to.
            MainWindow.ls.OptimizeMsg.Clear();
        }
        /// <summary>
        /// Starts a run when none is active, or stops the active one, but only while
        /// MainWindow.serialPort is open.
        /// </summary>
        private void btnOptimize_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.serialPort.IsOpen)
            {
                // "STOP" is the label shown while a run is active, so a click here stops it.
                if (MainWindow.ls.StrOptiPause == "STOP")
                {
                    if (bkgOptimize != null)
                    {
                        // "START" is set before CancelAsync so each stage sees it at its next
                        // check. The worker still finishes its current sleep or step before it
                        // returns.
                        MainWindow.ls.StrOptiPause = "START";
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Please wait……", Appeared = DateTime.Now });
                        MainWindow.manualReset.Set();
                        bkgOptimize.CancelAsync();
                    }
                }
                else if (bkgOptimize != null && bkgOptimize.IsBusy)
                {
                    // The stopped worker is still finishing its stage; a second one would drive
                    // the device beside it.
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "Please wait……", Appeared = DateTime.Now });
                }
                else
                {
                    // The worker is started first. RecordOriginal's 1 s sleep comes before
                    // InitParam, the first stage to read the flags and label set below.
                    StartOptimize();
                    MainWindow.manualReset.Reset();
                    MainWindow.ls.SetOptimize = true;
                    MainWindow.ls.StrOptiPause = "STOP";

                    // All four flags are raised so each search runs once. The search stages clear
                    // them, and the selection stages may raise them again for a re-search.
                    MainWindow.ls.SetTk1UpOptimize = true;
                    MainWindow.ls.SetTk1DownOptimize = true;
                    MainWindow.ls.SetTk2UpOptimize = true;
                    MainWindow.ls.SetTk2DownOptimize = true;
                }
            }
            else
            {
                MessageBox.Show("Comm Error!");
            }

        }

        /// <summary>
        /// Only raises MainWindow.ls.SetPowerW; this page does nothing more with it.
        /// </summary>
        private void btnPowerSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPowerW = true;
        }
    }
}
