/*
 * Runs an automatic setpoint sweep on the connected device through MainWindow.WriteRegs and
 * MainWindow.ReadInputRegs, then writes an Excel report with NPOI. For each of two setpoints, it
 * keeps the value whose averaged power reading is highest: Tk2 is written to register 18 and Tk1
 * to register 17. A BackgroundWorker drives one pass in a fixed order: it initialises registers,
 * takes a baseline power reading, steps Tk2 up three times by 0.2, resets it, steps it down, and
 * picks the best; it then does the same for Tk1, re-sweeps any direction whose best value was its
 * furthest step, and finally reports. The passes share the static arrays below and the
 * MainWindow.ls flags, which the select methods set again. The stop button and the text in
 * StrOptiPause decide whether the step loops keep going.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace ralletia
{
    /// <summary>
    /// WinOptimize.xaml 的交互逻辑
    /// </summary>
    public partial class WinOptimize : Window
    {
       
        #region 私有类字段

        /// <summary>
        /// Reused read buffer. After reading input register 17, [0] holds Tk1 and [1] holds Tk2,
        /// both in tenths. After reading input register 64, [0] holds power in hundredths. Some
        /// steps replace it with a new two-element array before reading.
        /// </summary>
        public ushort[] uaVal = new ushort[2];
        /// <summary>
        /// Scratch space for GetMaxAndIndex; only element [0] is used. Being static, it is shared
        /// by every window instance.
        /// </summary>
        private static double[] maxAndMin = new double[2];
        /// <summary>
        /// Buffer for writing one register. Its value is a setpoint times 10, rounded; for example,
        /// 45.2 becomes 452.
        /// </summary>
        public ushort[] SetVal = new ushort[1];
        /// <summary>
        /// A new worker is created on each StartOptimize call. Optimize and the stop button cancel
        /// it.
        /// </summary>
        public BackgroundWorker bkgOptimize;

        #region 
        /// <summary>
        /// These four arrays hold the read-back setpoint of each of the three steps for one
        /// direction. Index 0 is the first 0.2 step and index 2 is the furthest. InitParam
        /// allocates them again on each pass.
        /// </summary>
        public static double[] OptimizeTk1UpSet;//二倍优化器向上调整设定值
        public static double[] OptimizeTk1DownSet;//二倍优化器向下调整设定值
        public static double[] OptimizeTk2UpSet;//三倍优化器向上调整设定值
        public static double[] OptimizeTk2DownSet;//三倍优化器向下调整设定值
        /// <summary>
        /// Average power of each of the three steps. A step skipped at a limit stays at 0, so it
        /// can win the maximum only when every step is 0.
        /// </summary>
        public static double[] OptimizeTk1UpValue;//二倍优化器向上值
        public static double[] OptimizeTk1DownValue;
        public static double[] OptimizeTk2UpValue;
        public static double[] OptimizeTk2DownValue;
        /// <summary>
        /// Thirty raw power samples per direction: step i fills slots i*10 to i*10+9.
        /// </summary>
        public static double[] PowerTk1UpValue;//二倍优化器向上值
        public static double[] PowerTk1DownValue;
        public static double[] PowerTk2UpValue;
        public static double[] PowerTk2DownValue;
        /// <summary>
        /// Ten baseline samples taken before a sweep. When a re-sweep starts, they are overwritten
        /// with the samples of the edge step.
        /// </summary>
        public static double[] PowerTk1Initial;
        public static double[] PowerTk2Initial;
        /// <summary>
        /// Mean of the ten baseline slots. A read that fails leaves its slot at 0, yet the sum is
        /// still divided by 10.
        /// </summary>
        public static double PowerTk1InitialAvg;
        public static double PowerTk2InitialAvg;
        /// <summary>
        /// The setpoint a sweep starts from. The reset methods go back to it, and the select
        /// methods restore it when the baseline beats every step.
        /// </summary>
        public static double Tk1InitialTemp;
        public static double Tk2InitialTemp;
        #endregion
        #endregion
        #region 构造函数
        /// <summary>
        /// Opening the window starts a sweep right away only when the serial port is already open.
        /// Otherwise the button shows "开始" and waits for a click.
        /// </summary>
        public WinOptimize()
        { 
            InitializeComponent();
            // Bindings in the window resolve against the shared MainWindow.ls object, so the flags
            // and message list written by the worker are the same ones the view shows.
            DataContext = MainWindow.ls;
            if (MainWindow.serialPort.IsOpen)
            {
                // This arms all four direction flags and sets the button text to "停止" before the
                // worker starts. The manualReset event is reset here; Optimize or the stop button
                // set it again.
                MainWindow.manualReset.Reset();
                MainWindow.ls.SetOptimize = true;
                MainWindow.ls.StrOptiPause = "停止";
                MainWindow.ls.SetTk1UpOptimize = true;
                MainWindow.ls.SetTk1DownOptimize = true;
                MainWindow.ls.SetTk2UpOptimize = true;
                MainWindow.ls.SetTk2DownOptimize = true;
                StartOptimize();
            }
            else
                MainWindow.ls.StrOptiPause = "开始";
        }
        #endregion
        #region 优化方法
        /// <summary>
        /// 启动优化
        /// </summary>
        private void StartOptimize()
        {
            // 创建后台操作   
            bkgOptimize = new BackgroundWorker();
            // 告诉后台操作做什么以及它支持取消操作   
            bkgOptimize.DoWork += new DoWorkEventHandler(BkgOptimize_DoWork);
            // The worker is created on the UI thread, so completion is raised back on it. The
            // message box appears whether the pass finished or was stopped.
            bkgOptimize.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BkgOptimize_RunWorkerCompleted);
            bkgOptimize.WorkerSupportsCancellation = true;

            // 开始执行后台操作   
            bkgOptimize.RunWorkerAsync();
        }
        /// <summary>
        /// The completion result is not inspected, so the same message appears after a normal
        /// finish, a cancellation or an exception.
        /// </summary>
        private void BkgOptimize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MessageBox.Show("优化结束");
        }

        /// <summary>
        /// 优化在后台执行
        /// </summary>
        private void BkgOptimize_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked only between passes. A stop lets the current pass run to its
            // end: the step loops return early through StrOptiPause, but the fixed waits in
            // initialisation, reset and selection still happen.
            while (!bkgOptimize.CancellationPending)
            {
                //初始化参数
                InitParam();
                //记录三倍频调整前的初始值
                RecordTk2InitPower();
                //三倍频增大调整
                Tk2UpOpti();
                //三倍频重置为初始值
                Tk2ResetInitVal();
                //三倍频减小调整
                Tk2DownOpti();
                //三倍频选值
                SelectTk2OptiR();

                //记录二倍频调整前的初始值
                RecordTk1InitPower();
                //二倍频增大调整
                Tk1UpOpti();
                //二倍频重置为初始值
                Tk1ResetInitVal();
                //二倍频减小调整
                Tk1DownOpti();
                //二倍频选值
                SelectTk1OptiR();
                //二三倍频参数合理性判断:三倍频连续两次触达到边界，需要调整二倍频的设置值
                if (MainWindow.ls.SetTk2UpOptimize || MainWindow.ls.SetTk2DownOptimize)
                {
                    //记录三倍频调整前的初始值
                    Tk2InitialTemp = MainWindow.ls.Tk2Set;
                    // The select methods arm a direction again only when its furthest step (index
                    // 2) won. The re-sweep then treats that edge as its new baseline: its ten
                    // samples (slots 20 to 29) and their average are copied in, and Tk2InitialTemp
                    // is the edge setpoint just read back. For example, after up steps 45.2, 45.4
                    // and 45.6 with 45.6 best, the new steps go to 45.8, 46.0 and 46.2. The
                    // direction that was not armed again keeps its earlier arrays, and those still
                    // take part in the next selection.
                    if (MainWindow.ls.SetTk2UpOptimize)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            PowerTk2Initial[j] = PowerTk2UpValue[20 + j];
                        }
                        // OptimizeTk2UpValue[2] is the mean of slots 20 to 29, so the copied
                        // baseline average matches the copied samples.
                        PowerTk2InitialAvg = OptimizeTk2UpValue[2];
                    }
                    else if (MainWindow.ls.SetTk2DownOptimize)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            PowerTk2Initial[j] = PowerTk2DownValue[20 + j];
                        }
                        PowerTk2InitialAvg = OptimizeTk2DownValue[2];
                    }
                    //三倍频增大调整
                    Tk2UpOpti();
                    //三倍频重置为初始值
                    Tk2ResetInitVal();
                    //三倍频减小调整
                    Tk2DownOpti();
                    //三倍频选值
                    SelectTk2OptiR();
                }
                // This is the same edge re-sweep for Tk1. It reuses slots 20 to 29 and the index-2
                // average of whichever direction was armed again.
                if (MainWindow.ls.SetTk1UpOptimize || MainWindow.ls.SetTk1DownOptimize)
                {
                    //记录二倍频调整前的初始值
                    Tk1InitialTemp = MainWindow.ls.Tk1Set;
                    if (MainWindow.ls.SetTk1UpOptimize)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            PowerTk1Initial[j] = PowerTk1UpValue[20 + j];
                        }
                        PowerTk1InitialAvg = OptimizeTk1UpValue[2];
                    }
                    else if (MainWindow.ls.SetTk1DownOptimize)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            PowerTk1Initial[j] = PowerTk1DownValue[20 + j];
                        }
                        PowerTk1InitialAvg = OptimizeTk1DownValue[2];
                    }
                    //二倍频增大调整
                    Tk1UpOpti();
                    //二倍频重置为初始值
                    Tk1ResetInitVal();
                    //二倍频减小调整
                    Tk1DownOpti();
                    //二倍频选值
                    SelectTk1OptiR();
                }

                // Optimize writes the report and cancels the worker, which ends the while loop
                // after this pass. A pass stopped by the user skips the report because SetOptimize
                // was cleared.
                Optimize();
            }
        }
        /// <summary>
        /// 优化相关参数初始化
        /// </summary>
        private void InitParam()
        {
            // New arrays on every pass start each sweep at zero. Steps skipped at a limit, and
            // samples whose read failed, therefore stay 0 instead of carrying over from an earlier
            // run.
            OptimizeTk1UpSet = new double[3];//二倍优化器向上调整设定值
            OptimizeTk1DownSet = new double[3];//二倍优化器向下调整设定值
            OptimizeTk2UpSet = new double[3];//三倍优化器向上调整设定值
            OptimizeTk2DownSet = new double[3];//三倍优化器向下调整设定值
            OptimizeTk1UpValue = new double[3];//二倍优化器向上值
            OptimizeTk1DownValue = new double[3];
            OptimizeTk2UpValue = new double[3];
            OptimizeTk2DownValue = new double[3];
            PowerTk1UpValue = new double[30];//二倍优化器向上值
            PowerTk1DownValue = new double[30];
            PowerTk2UpValue = new double[30];
            PowerTk2DownValue = new double[30];
            PowerTk1Initial = new double[10];
            PowerTk2Initial = new double[10];

            // val4 holds four 16-bit words, enough for eight ASCII bytes. val5 is the buffer for
            // writing a single register.
            ushort[] val4 = new ushort[4];
            ushort[] val5 = new ushort[1];
            //参数初始化
            Thread.Sleep(50);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "参数初始化……", Appeared = DateTime.Now });
            Thread.Sleep(500);
            // Fixed values are written to registers 16 (twice), 9, 12, 30 and 29, in that order,
            // with a 500 ms pause between writes.
            val5[0] = 12000;
            MainWindow.WriteRegs(16, ref val5);
            Thread.Sleep(500);
            val5[0] = 12000;
            MainWindow.WriteRegs(16, ref val5);
            Thread.Sleep(500);
            val5[0] = 5000;
            MainWindow.WriteRegs(9, ref val5);
            Thread.Sleep(500);
            val5[0] = 0;
            MainWindow.WriteRegs(12, ref val5);
            Thread.Sleep(500);
            val5[0] = 1;
            MainWindow.WriteRegs(30, ref val5);
            Thread.Sleep(500);
            val5[0] = 0;
            MainWindow.WriteRegs(29, ref val5);
            Thread.Sleep(500);
            // The Array.Copy further down copies CtVerifyCode.Length words out of val4, and four
            // registers are written from indices 0 to 3. CtVerifyCode must therefore hold exactly
            // four elements.
            Array.Clear(MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
            // Each character is cast to one byte: eight characters give eight bytes, which fill
            // val4 completely. Strings longer than eight are cut to eight by compareLen.
            byte[] bytes = "12345670".Select(c => (byte)c).ToArray();//字符串转ASCII
            // 判断需要赋值的长度
            int compareLen = bytes.Length > 8 ? 8 : bytes.Length;
            // 将 ASCII 码赋给 val4
            Buffer.BlockCopy(bytes, 0, val4, 0, compareLen);
            // 每两个字节转成一个 val4 的 16 位数据
            for (int i = 0; i < val4.Length; i++)
            {
                // On a little-endian host, BlockCopy puts the first character of each pair in the
                // low byte. Reversing the bytes moves it to the high byte: "12" first becomes
                // 0x3231 and ends as 0x3132.
                byte[] temp = BitConverter.GetBytes(val4[i]);
                Array.Reverse(temp);
                val4[i] = BitConverter.ToUInt16(temp, 0);
            }
            // 将 val4 加载到寄存器或者 mcu 内存中
            Array.Copy(val4, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
            // The four words go to consecutive registers 61476 to 61479, one write each.
            // IsCodeUpdated is raised only after all four writes.
            val5[0] = MainWindow.ls.CtVerifyCode[0];
            MainWindow.WriteRegs(61476, ref val5);
            val5[0] = MainWindow.ls.CtVerifyCode[1];
            MainWindow.WriteRegs(61477, ref val5);
            val5[0] = MainWindow.ls.CtVerifyCode[2];
            MainWindow.WriteRegs(61478, ref val5);
            val5[0] = MainWindow.ls.CtVerifyCode[3];
            MainWindow.WriteRegs(61479, ref val5);
            MainWindow.ls.IsCodeUpdated = true;

            Thread.Sleep(500);
        }
        /// <summary>
        /// 记录三倍频调整前的初始值
        /// </summary>
        private void RecordTk2InitPower()
        {
            // The 10 s wait lets the device settle before the baseline is sampled. Ten power reads
            // then follow, one second apart.
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "记录初始值……", Appeared = DateTime.Now });
            Thread.Sleep(10000);
            // Both starting setpoints are captured here. Tk1InitialTemp is set at this point
            // because RecordTk1InitPower does not set it.
            Tk2InitialTemp = MainWindow.ls.Tk2Set;
            Tk1InitialTemp = MainWindow.ls.Tk1Set;
            //记录的功率平均值
            for (int j = 0; j < 10; j++)
            {
                Thread.Sleep(1000);
                if (MainWindow.ReadInputRegs(64, ref uaVal))
                {
                    // Power arrives in hundredths: a raw reading of 1234 becomes 12.34. A failed
                    // read leaves the baseline slot at 0.
                    MainWindow.ls.Power = uaVal[0] / 100.0f;
                    PowerTk2Initial[j] = MainWindow.ls.Power;
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                }
            }
            double temp = 0;
            for (int j = 0; j < 10; j++)
                temp += PowerTk2Initial[j];
            PowerTk2InitialAvg = temp / 10;
        }
        /// <summary>
        /// 三倍频向上优化
        /// </summary>
        private void Tk2UpOpti()
        {
            //三倍频向上优化
            if (MainWindow.ls.SetTk2UpOptimize)
            {
                // The three steps are cumulative, because each adds 0.2 to the Tk2Set that the
                // device last reported. From 45.0 they go to 45.2, 45.4 and 45.6.
                for (int i = 0; i < 3; i++)
                {
                    // "开始" means the user pressed stop. Returning here skips clearing
                    // SetTk2UpOptimize below, so the flag stays armed.
                    if (MainWindow.ls.StrOptiPause == "开始")
                        return;
                    //设置三倍频设定值
                    Thread.Sleep(1000);
                    MainWindow.ls.Tk2SetW = (float)(MainWindow.ls.Tk2Set + 0.2);
                    // Adding 0.5 before the cast rounds to the nearest tenth. The float 45.2 times
                    // 10 is about 451.99, which becomes 452.
                    SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10 + 0.5);
                    // Above 600 (60.0) the step is not written. It is logged as setpoint 60 with
                    // average 0. Tk2Set then does not change, so every later step lands above the
                    // limit and is skipped too.
                    if (SetVal[0] > 600)//大于设定上限，记录数据为0
                    {
                        OptimizeTk2UpSet[i] = 60;
                        OptimizeTk2UpValue[i] = 0;
                    }
                    else
                    {
                        MainWindow.WriteRegs(18, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "三倍频设为" + MainWindow.ls.Tk2SetW, Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        //读设定值
                        uaVal = new ushort[2];
                        // The recorded setpoint is the value the device reports back, not the
                        // value requested. If the read fails, the step's setpoint slot keeps its
                        // previous content and Tk2Set stays the same, so the next step starts from
                        // the same value again.
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                            OptimizeTk2UpSet[i] = MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                        }
                        // The 10 s settling time lets power respond to the new setpoint before
                        // sampling starts.
                        Thread.Sleep(10000);
                        //读功率
                        for (int j = 0; j < 10; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                // Sample j of step i goes to slot i*10+j; step 1, for example,
                                // fills slots 10 to 19. The live Power display is updated from the
                                // same reading.
                                PowerTk2UpValue[i * 10 + j] = MainWindow.ls.Power = uaVal[0] / 100.0f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                            }
                        }
                        double temp = 0;
                        for (int j = 0; j < 10; j++)
                            temp += PowerTk2UpValue[i * 10 + j];
                        OptimizeTk2UpValue[i] = temp / 10;
                    }
                }
                // Clearing the flag marks this direction as done. SelectTk2OptiR arms it again if
                // the furthest step wins.
                MainWindow.ls.SetTk2UpOptimize = false;
            }
        }
        /// <summary>
        /// 三倍频调整后重置为初始值
        /// </summary>
        private void Tk2ResetInitVal()
        {
            //重置三倍频设定值
            // Back to the setpoint this sweep started from (a re-run starts from the chosen edge),
            // e.g. 45.3 → 453.
            MainWindow.ls.Tk2SetW = (float)Tk2InitialTemp;
            // The setpoint is rounded to tenths, as in the step methods.
            SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10 + 0.5);
            MainWindow.WriteRegs(18, ref SetVal);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "三倍频设为" + MainWindow.ls.Tk2SetW + "℃", Appeared = DateTime.Now });
            // A 20 s wait follows. The read-back after it refreshes Tk2Set to the starting value;
            // Tk2DownOpti steps from Tk2Set, so without it the down steps would continue from the
            // last up step.
            Thread.Sleep(20000);
            if (MainWindow.ReadInputRegs(17, ref uaVal))
            {
                MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
            }
        }
        /// <summary>
        /// 三倍频向下优化
        /// </summary>
        private void Tk2DownOpti()
        {
            //三倍频向下优化
            if (MainWindow.ls.SetTk2DownOptimize)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (MainWindow.ls.StrOptiPause == "开始")
                        return;
                    //设置三倍频设定值
                    Thread.Sleep(1000);
                    // The down steps are cumulative in the same way: from 45.0 they go to 44.8,
                    // 44.6 and 44.4.
                    MainWindow.ls.Tk2SetW = (float)(MainWindow.ls.Tk2Set - 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk2SetW * 10 + 0.5);
                    // Below 300 (30.0) the step is skipped and logged as setpoint 30 with average
                    // 0. For example, 30.1 minus 0.2 gives 299, which is skipped.
                    if (SetVal[0] < 300)//小于设定下限，记录数据为0
                    {
                        OptimizeTk2DownSet[i] = 30;
                        OptimizeTk2DownValue[i] = 0;
                    }
                    else
                    {
                        MainWindow.WriteRegs(18, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "三倍频设为" + MainWindow.ls.Tk2SetW + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        //读设定值
                        uaVal = new ushort[2];
                        // As in the up sweep, the read-back setpoint is recorded, and a failed
                        // read keeps the previous setpoint slot.
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                            OptimizeTk2DownSet[i] = MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                        }
                        //读功率
                        Thread.Sleep(10000);
                        for (int j = 0; j < 10; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                // Samples of down step i fill slots i*10 to i*10+9.
                                PowerTk2DownValue[i * 10 + j] = MainWindow.ls.Power = uaVal[0] / 100.0f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                            }
                        }
                        double temp = 0;
                        for (int j = 0; j < 10; j++)
                            temp += PowerTk2DownValue[i * 10 + j];
                        OptimizeTk2DownValue[i] = temp / 10;
                    }
                }
                // Clearing the flag marks the down direction as done until SelectTk2OptiR arms it
                // again.
                MainWindow.ls.SetTk2DownOptimize = false;
            }
        }
        /// <summary>
        ///三倍频选值
        /// </summary>
        private void SelectTk2OptiR()
        {
            // Each array has three elements, so both indices are 0 to 2 and never -1. On a tie,
            // the earlier step wins.
            int tempIndex1 = GetMaxAndIndex(OptimizeTk2UpValue);
            int tempIndex2 = GetMaxAndIndex(OptimizeTk2DownValue);
            //用初始设置值
            if (PowerTk2InitialAvg >= OptimizeTk2UpValue[tempIndex1] && PowerTk2InitialAvg >= OptimizeTk2DownValue[tempIndex2])
            {
                // This restores the setpoint captured before the sweep, rounded to tenths.
                SetVal[0] = (ushort)(Tk2InitialTemp * 10 + 0.5);
                MainWindow.WriteRegs(18, ref SetVal);
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "三倍频设为" + MainWindow.ls.Tk2Set, Appeared = DateTime.Now });
            }
            else
            {
                // The up direction wins a tie against the down direction.
                if (OptimizeTk2UpValue[tempIndex1] >= OptimizeTk2DownValue[tempIndex2])
                {
                    SetVal[0] = (ushort)(OptimizeTk2UpSet[tempIndex1] * 10 + 0.5);
                    MainWindow.WriteRegs(18, ref SetVal);

                    // Index 2 is the furthest step, so the optimum may lie beyond it. Raising the
                    // flag makes DoWork run another sweep in that direction, starting from this
                    // edge.
                    if (tempIndex1 == 2)
                        MainWindow.ls.SetTk2UpOptimize = true;
                }
                else
                {
                    SetVal[0] = (ushort)(OptimizeTk2DownSet[tempIndex2] * 10 + 0.5);
                    MainWindow.WriteRegs(18, ref SetVal);
                    if (tempIndex2 == 2)
                        MainWindow.ls.SetTk2DownOptimize = true;
                }
                Thread.Sleep(500);
                // The read-back makes Tk2Set equal to the chosen value, so a re-sweep steps onward
                // from it.
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "三倍频设为" + MainWindow.ls.Tk2Set, Appeared = DateTime.Now });
            }
            // A 20 s wait lets power settle at the chosen Tk2 before the Tk1 baseline is measured.
            Thread.Sleep(20000);
        }
        /// <summary>
        /// 记录二倍频调整前的初始值
        /// </summary>
        private void RecordTk1InitPower()
        {
            // Unlike RecordTk2InitPower, this leaves Tk1InitialTemp as captured earlier and only
            // refreshes the baseline power at the Tk2 value just chosen.
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "记录当前功率值……", Appeared = DateTime.Now });
            Thread.Sleep(10000);
            for (int j = 0; j < 10; j++)
            {
                Thread.Sleep(1000);
                if (MainWindow.ReadInputRegs(64, ref uaVal))
                {
                    MainWindow.ls.Power = uaVal[0] / 100.0f;
                    PowerTk1Initial[j] = MainWindow.ls.Power;
                    MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                }
            }
            double temp = 0;
            for (int j = 0; j < 10; j++)
                temp += PowerTk1Initial[j];
            // The sum is divided by 10 even when some reads failed and left 0 in their slots.
            PowerTk1InitialAvg = temp / 10;
        }
        /// <summary>
        /// 二倍频向上优化
        /// </summary>
        private void Tk1UpOpti()
        {
            //二倍频向上优化
            if (MainWindow.ls.SetTk1UpOptimize)
            {
                // These are cumulative 0.2 steps on Tk1, written to register 17 and limited to the
                // range 30.0 to 60.0 like Tk2.
                for (int i = 0; i < 3; i++)
                {
                    if (MainWindow.ls.StrOptiPause == "开始")
                        return;
                    //设置二倍频设定值
                    Thread.Sleep(1000);
                    MainWindow.ls.Tk1SetW = (float)(MainWindow.ls.Tk1Set + 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10 + 0.5);
                    // Above 600 the step is skipped, logged as setpoint 60 with average 0, and
                    // Tk1Set does not change.
                    if (SetVal[0] > 600)//大于设定上限，记录数据为0
                    {
                        OptimizeTk1UpSet[i] = 60;
                        OptimizeTk1UpValue[i] = 0;
                    }
                    else
                    {
                        MainWindow.WriteRegs(17, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "二倍频设为" + MainWindow.ls.Tk1SetW + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        //读设定值
                        uaVal = new ushort[2];
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            // Tk1 is taken from the first word of the input-register read. The Tk2
                            // shown in the display is refreshed from the second word.
                            OptimizeTk1UpSet[i] = MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                            MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                        }
                        Thread.Sleep(10000);
                        //读功率
                        for (int j = 0; j < 10; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                // Step i fills slots i*10 to i*10+9.
                                PowerTk1UpValue[i * 10 + j] = MainWindow.ls.Power = uaVal[0] / 100.0f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                            }
                        }
                        double temp = 0;
                        for (int j = 0; j < 10; j++)
                            temp += PowerTk1UpValue[i * 10 + j];
                        OptimizeTk1UpValue[i] = temp / 10;
                    }
                }
                // Clearing the flag marks the up direction as done; SelectTk1OptiR may arm it
                // again.
                MainWindow.ls.SetTk1UpOptimize = false;
            }
        }
        /// <summary>
        /// 二倍频调整后重置为初始值
        /// </summary>
        private void Tk1ResetInitVal()
        {
            //重置二倍频设定值
            MainWindow.ls.Tk1SetW = (float)Tk1InitialTemp;
            // This returns Tk1 to its starting value, rounded to tenths. The read-back after the
            // 20 s wait resets Tk1Set so the down steps start from there.
            SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10 + 0.5);
            MainWindow.WriteRegs(17, ref SetVal);
            MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "二倍频设为" + MainWindow.ls.Tk1SetW, Appeared = DateTime.Now });
            Thread.Sleep(20000);
            if (MainWindow.ReadInputRegs(17, ref uaVal))
            {
                MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
            }
        }
        /// <summary>
        /// 二倍频向下优化
        /// </summary>
        private void Tk1DownOpti()
        {
            //二倍频向下优化
            if (MainWindow.ls.SetTk1DownOptimize)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (MainWindow.ls.StrOptiPause == "开始")
                        return;
                    //设置二倍频设定值
                    Thread.Sleep(1000);
                    // From 45.0 the steps are 44.8, 44.6 and 44.4. A value below 300 is skipped
                    // and logged as setpoint 30 with average 0.
                    MainWindow.ls.Tk1SetW = (float)(MainWindow.ls.Tk1Set - 0.2);
                    SetVal[0] = (ushort)(MainWindow.ls.Tk1SetW * 10 + 0.5);
                    if (SetVal[0] < 300)//小于设定下限，记录数据为0
                    {
                        OptimizeTk1DownSet[i] = 30;
                        OptimizeTk1DownValue[i] = 0;
                    }
                    else
                    {
                        MainWindow.WriteRegs(17, ref SetVal);
                        MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "二倍频设为" + MainWindow.ls.Tk1SetW + "℃", Appeared = DateTime.Now });
                        Thread.Sleep(1000);
                        //读设定值
                        uaVal = new ushort[2];
                        if (MainWindow.ReadInputRegs(17, ref uaVal))
                        {
                            // The device's read-back value becomes the recorded setpoint of the
                            // step.
                            OptimizeTk1DownSet[i] = MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                            MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                        }
                        Thread.Sleep(10000);
                        //读功率
                        for (int j = 0; j < 10; j++)
                        {
                            Thread.Sleep(1000);
                            if (MainWindow.ReadInputRegs(64, ref uaVal))
                            {
                                // Sample j of down step i goes to slot i*10+j.
                                PowerTk1DownValue[i * 10 + j] = MainWindow.ls.Power = uaVal[0] / 100.0f;
                                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "功率为" + MainWindow.ls.Power, Appeared = DateTime.Now });
                            }
                        }
                        double temp = 0;
                        for (int j = 0; j < 10; j++)
                            temp += PowerTk1DownValue[i * 10 + j];
                        OptimizeTk1DownValue[i] = temp / 10;
                    }
                }
                // Clearing the flag marks the down direction as done until SelectTk1OptiR arms it
                // again.
                MainWindow.ls.SetTk1DownOptimize = false;
            }
        }
        /// <summary>
        ///二倍频选值
        /// </summary>
        private void SelectTk1OptiR()
        {
            // These are first-maximum indices (0 to 2) for the Tk1 up and down averages. Ties
            // resolve the same way as for Tk2.
            int tempIndex1 = GetMaxAndIndex(OptimizeTk1UpValue);
            int tempIndex2 = GetMaxAndIndex(OptimizeTk1DownValue);
            //用初始设置值
            if (PowerTk1InitialAvg >= OptimizeTk1UpValue[tempIndex1] && PowerTk1InitialAvg >= OptimizeTk1DownValue[tempIndex2])
            {
                SetVal[0] = (ushort)(Tk1InitialTemp * 10 + 0.5);
                MainWindow.WriteRegs(17, ref SetVal);
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                }
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "二倍频设为" + MainWindow.ls.Tk1Set, Appeared = DateTime.Now });
            }
            else
            {
                if (OptimizeTk1UpValue[tempIndex1] >= OptimizeTk1DownValue[tempIndex2])
                {
                    SetVal[0] = (ushort)(OptimizeTk1UpSet[tempIndex1] * 10 + 0.5);
                    MainWindow.WriteRegs(17, ref SetVal);

                    // A win at the furthest step arms the direction again, which triggers the Tk1
                    // re-sweep block in DoWork.
                    if (tempIndex1 == 2)
                        MainWindow.ls.SetTk1UpOptimize = true;
                }
                else
                {
                    SetVal[0] = (ushort)(OptimizeTk1DownSet[tempIndex2] * 10 + 0.5);
                    MainWindow.WriteRegs(17, ref SetVal);
                    if (tempIndex2 == 2)
                        MainWindow.ls.SetTk1DownOptimize = true;
                }
                // Read back, so that a re-sweep starts from the chosen setpoint.
                Thread.Sleep(500);
                if (MainWindow.ReadInputRegs(17, ref uaVal))
                {
                    MainWindow.ls.Tk1Set = uaVal[0] / 10.0f;
                    MainWindow.ls.Tk2Set = uaVal[1] / 10.0f;
                }
            }
            // Only a 1 s wait follows, after which DoWork moves on to the re-sweep checks or to
            // the report.
            Thread.Sleep(1000);
        }
        /// <summary>
        /// 根据值绘制报表
        /// </summary>
        private void Optimize()
        {
            // SetOptimize is true only for a pass that was started and not stopped, so the report
            // is written once per completed run.
            if (MainWindow.ls.SetOptimize)
            {
                CreateReport();//创建优化报表
                               //已完成优化
                MainWindow.ls.SetOptimize = false;
                // This puts the button back to its idle text and sets manualReset again.
                // CancelAsync makes the while loop in DoWork end after this pass.
                MainWindow.ls.StrOptiPause = "开始";
                MainWindow.manualReset.Set();
                bkgOptimize.CancelAsync();
            }
        }
        /// <summary>
        /// 获取最大值和相应的位置
        /// </summary>
        /// <param name="Opti">数据</param>
        /// <returns>数组索引</returns>
        private int GetMaxAndIndex(params double[] Opti)
        {
            // Returns -1 for an empty array. Otherwise it returns the first index of the largest
            // value, because only a strictly greater value replaces the current one. For example,
            // {3, 5, 5} gives 1. The maximum itself remains in maxAndMin[0].
            int index = -1;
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
        /// 创建优化报表
        /// </summary>
        private void CreateReport()
        {
            //创建工作簿
            IWorkbook workbook = new XSSFWorkbook();
            // The sheet uses zero-based rows: row 2 holds model and serial number, row 3 the Tk1
            // header, rows 4 to 10 Tk1 data, row 11 the Tk2 header, and rows 12 to 18 Tk2 data.
            // Column B holds setpoints, C to L hold samples 1 to 10, and M holds averages.
            ISheet sheet = workbook.CreateSheet("优化记录");
            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Times New Roman";
            font.Underline = FontUnderlineType.Single;
            cellStyle.SetFont(font);
            //产品类型
            ICell cell = sheet.CreateRow(2).CreateCell(0);
            XSSFRichTextString str = new XSSFRichTextString("Model: " + MainWindow.ls.ProductType);
            IFont font0 = workbook.CreateFont();
            font0.FontHeightInPoints = 12;
            font0.FontName = "Times New Roman";
            // "Model: " is seven characters. font0 covers characters 0 to 6+len, exclusive end,
            // and font1 adds underline from 7 to 7+len, which is exactly the product type. With a
            // type "AB", the underline covers characters 7 and 8.
            str.ApplyFont(0, 6 + MainWindow.ls.ProductType.Length, font0);
            IFont font1 = workbook.CreateFont();
            font1.Underline = FontUnderlineType.Single;
            font1.FontHeightInPoints = 12;
            font1.FontName = "Times New Roman";
            str.ApplyFont(7, 7 + MainWindow.ls.ProductType.Length, font1);
            cell.SetCellValue(str);
            //出厂
            cell = sheet.GetRow(2).CreateCell(2);
            str = new XSSFRichTextString("Series No: " + MainWindow.ls.SerialNum);
            font0 = workbook.CreateFont();
            font0.FontHeightInPoints = 12;
            font0.FontName = "Times New Roman";
            // "Series No: " is eleven characters, so the underlined run from 11 to 11+len covers
            // just the serial number.
            str.ApplyFont(0, 10 + MainWindow.ls.SerialNum.Length, font0);
            font1 = workbook.CreateFont();
            font1.Underline = FontUnderlineType.Single;
            font1.FontHeightInPoints = 12;
            font1.FontName = "Times New Roman";
            str.ApplyFont(11, 11 + MainWindow.ls.SerialNum.Length, font1);
            cell.SetCellValue(str);
            //二倍频
            cell = sheet.CreateRow(3).CreateCell(1);
            // font0 here is the object created for the serial-number cell, reused for the
            // remaining labels. The range 0 to 4 covers all five characters of "二倍频: ".
            str = new XSSFRichTextString("二倍频: ");
            font0.FontHeightInPoints = 12;
            font0.FontName = "Times New Roman";
            str.ApplyFont(0, 4, font0);
            cell.SetCellValue(str);
            //三倍频
            cell = sheet.CreateRow(11).CreateCell(1);
            str = new XSSFRichTextString("三倍频: ");
            str.ApplyFont(0, 4, font0);
            cell.SetCellValue(str);
            //水平坐标
            for (int i = 2; i < 12; i++)
            {
                ICell temp = sheet.GetRow(3).CreateCell(i);
                // The column headers in C to L are sample numbers 1 to 10.
                temp.SetCellValue(i - 1);
            }
            //平均值
            ICell cell1 = sheet.GetRow(3).CreateCell(12);
            XSSFRichTextString str1 = new XSSFRichTextString("平均值");
            str1.ApplyFont(0, 3, font0);
            cell1.SetCellValue(str1);
            //二倍频增大时的优化数据单元（设定值）
            int j = 0;
            for (int i = 6; i > 3; i--)
            {
                cell = sheet.CreateRow(i).CreateCell(1);
                cell.SetCellValue(Convert.ToDouble(OptimizeTk1UpSet[j].ToString("0.0")));
                j++;
            }
            //二倍频增大时的优化数据单元（功率）
            j = 0;
            // Slots 0 to 9 go to row 6, 10 to 19 to row 5, and 20 to 29 to row 4, matching the
            // step order of the setpoint column. These are stored as numbers, which the chart
            // relies on.
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(6).CreateCell(i);
                cell.SetCellValue(Convert.ToDouble(PowerTk1UpValue[j].ToString("0.00")));
                j++;
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(5).CreateCell(i);
                cell.SetCellValue(Convert.ToDouble(PowerTk1UpValue[j].ToString("0.00")));
                j++;
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(4).CreateCell(i);
                cell.SetCellValue(Convert.ToDouble(PowerTk1UpValue[j].ToString("0.00")));
                j++;
            }
            j = 0;
            //二倍频增大时的优化数据单元（实际平均值）
            for (int i = 6; i > 3; i--)
            {
                cell = sheet.GetRow(i).CreateCell(12);
                // From here on, the report writes averages and the remaining cells as formatted
                // text, not numbers.
                cell.SetCellValue(OptimizeTk1UpValue[j].ToString("0.00"));
                j++;
            }
            //初始设定值
            cell = sheet.CreateRow(7).CreateCell(1);
            // Row 7 holds the Tk1 baseline: starting setpoint, ten samples and their average.
            // After a re-sweep, these are the seeded edge values.
            cell.SetCellValue(Tk1InitialTemp.ToString("0.0"));
            j = 0;
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(7).CreateCell(i);
                cell.SetCellValue(PowerTk1Initial[j].ToString("0.00"));
                j++;
            }

            cell = sheet.GetRow(7).CreateCell(12);
            cell.SetCellValue(PowerTk1InitialAvg.ToString("0.00"));
            //二倍频减小时的优化数据单元（设定值）
            for (int i = 8; i < 11; i++)
            {
                cell = sheet.CreateRow(i).CreateCell(1);
                cell.SetCellValue(OptimizeTk1DownSet[i - 8].ToString("0.0"));

            }
            //二倍频减小时的优化数据单元（功率）
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(8).CreateCell(i);
                cell.SetCellValue(PowerTk1DownValue[i - 2].ToString("0.00"));

            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(9).CreateCell(i);
                cell.SetCellValue(PowerTk1DownValue[i + 10 - 2].ToString("0.00"));

            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(10).CreateCell(i);
                cell.SetCellValue(PowerTk1DownValue[i + 20 - 2].ToString("0.00"));

            }
            //二倍频减小时的优化数据单元（实际平均值）
            for (int i = 8; i < 11; i++)
            {
                cell = sheet.GetRow(i).CreateCell(12);
                cell.SetCellValue(OptimizeTk1DownValue[i - 8].ToString("0.00"));

            }
            j = 0;
            //三倍频增大时的优化数据单元（设定值）
            for (int i = 14; i > 11; i--)
            {
                cell = sheet.CreateRow(i).CreateCell(1);
                cell.SetCellValue(OptimizeTk2UpSet[j].ToString("0.0"));
                j++;
            }
            //三倍频增大时的优化数据单元（功率）
            j = 0;
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(14).CreateCell(i);
                cell.SetCellValue(PowerTk2UpValue[j].ToString("0.00"));
                j++;
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(13).CreateCell(i);
                cell.SetCellValue(PowerTk2UpValue[j].ToString("0.00"));
                j++;
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(12).CreateCell(i);
                cell.SetCellValue(PowerTk2UpValue[j].ToString("0.00"));
                j++;
            }
            j = 0;
            //三倍频增大时的优化数据单元（实际平均值）
            for (int i = 14; i > 11; i--)
            {
                cell = sheet.GetRow(i).CreateCell(12);
                cell.SetCellValue(OptimizeTk2UpValue[j].ToString("0.00"));
                j++;
            }
            //初始设定值
            cell = sheet.CreateRow(15).CreateCell(1);
            cell.SetCellValue(Tk2InitialTemp.ToString("0.0"));
            j = 0;
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(15).CreateCell(i);
                cell.SetCellValue(PowerTk2Initial[j].ToString("0.00"));
                j++;
            }
            cell = sheet.GetRow(15).CreateCell(12);
            cell.SetCellValue(PowerTk2InitialAvg.ToString("0.00"));
            //三倍频减小时的优化数据单元（设定值）
            for (int i = 16; i < 19; i++)
            {
                cell = sheet.CreateRow(i).CreateCell(1);
                cell.SetCellValue(OptimizeTk2DownSet[i - 16].ToString("0.0"));
            }
            //三倍频减小时的优化数据单元（功率）
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(16).CreateCell(i);
                cell.SetCellValue(PowerTk2DownValue[i - 2].ToString("0.00"));
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(17).CreateCell(i);
                cell.SetCellValue(PowerTk2DownValue[i + 10 - 2].ToString("0.00"));
            }
            for (int i = 2; i < 12; i++)
            {
                cell = sheet.GetRow(18).CreateCell(i);
                cell.SetCellValue(PowerTk2DownValue[i + 20 - 2].ToString("0.00"));
            }
            //三倍频减小时的优化数据单元（实际平均值）
            for (int i = 16; i < 19; i++)
            {
                cell = sheet.GetRow(i).CreateCell(12);
                cell.SetCellValue(OptimizeTk2DownValue[i - 16].ToString("0.00"));
            }
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            // The chart is anchored from column 0, row 25 to column 10, row 35, below the data.
            IClientAnchor anchor = drawing.CreateAnchor(0, 0, 0, 0, 0, 25, 10, 35);
            CreateChart(drawing, sheet, anchor, "Power");
            sheet.ForceFormulaRecalculation = true;

            // The output folder, named with today's date, sits under the process's current
            // directory and is created on first use.
            string dirPath = Directory.GetCurrentDirectory() + "//" + DateTime.Now.ToString("yyyy-MM-dd");
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // The file name is the serial number with trailing spaces removed plus the date.
            // FileMode.Create overwrites an earlier report for the same serial number on the same
            // day.
            FileStream stream = new FileStream(dirPath + "//" + MainWindow.ls.SerialNum.TrimEnd() + " " + DateTime.Now.ToString("yyyy-MM-dd") + ".xlsx", FileMode.Create);
            workbook.Write(stream);
            stream.Close();
        }
        /// <summary>
        /// 报表添加折线图
        /// </summary>
        private static void CreateChart(IDrawing drawing, ISheet sheet, IClientAnchor anchor, string serie1)
        {
            // One line chart with the legend on top, a category axis at the bottom, and a hidden
            // value axis on the left that crosses at zero.
            XSSFChart chart = (XSSFChart)drawing.CreateChart(anchor);
            NPOI.SS.UserModel.Charts.IChartLegend legend = chart.GetOrCreateLegend();
            legend.Position = NPOI.SS.UserModel.Charts.LegendPosition.Top;
            var lineChartData = chart.ChartDataFactory.CreateLineChartData<double, double>();

            var bottomAxis = chart.ChartAxisFactory.CreateCategoryAxis(NPOI.SS.UserModel.Charts.AxisPosition.Bottom);
            var leftAxis = chart.ChartAxisFactory.CreateValueAxis(NPOI.SS.UserModel.Charts.AxisPosition.Left);
            leftAxis.Crosses = NPOI.SS.UserModel.Charts.AxisCrosses.AutoZero;
            leftAxis.IsVisible = false;

            // Series data: rows 4..6 of column 1 (the up-step setpoints) and column 2 (the first
            // sample of each up step). Those cells are written as numbers.
            var xs = NPOI.SS.UserModel.Charts.DataSources.FromNumericCellRange(sheet, new CellRangeAddress(4, 6, 1, 1));
            var ys = NPOI.SS.UserModel.Charts.DataSources.FromNumericCellRange(sheet, new CellRangeAddress(4, 6, 2, 2));

            // A single series with the given title, plotted on the two axes created above.
            var serieData = lineChartData.AddSeries(xs, ys);
            serieData.SetTitle(serie1);
            chart.Plot(lineChartData, bottomAxis, leftAxis);

        }
        #endregion

        /// <summary>
        /// 启动优化
        /// </summary>
        private void btnStartOptimize_Click(object sender, RoutedEventArgs e)
        {
            // "停止" on the button means a run is active, so the click stops it. The click raises
            // cancellation, sets manualReset, and switches the text to "开始", which the step loops
            // check.
            if (MainWindow.ls.StrOptiPause == "停止")
            {
                bkgOptimize.CancelAsync();
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "请等待……", Appeared = DateTime.Now });
                MainWindow.manualReset.Set();
                MainWindow.ls.StrOptiPause = "开始";
                // The stopped pass writes no report.
                MainWindow.ls.SetOptimize = false;
            }
            else if (bkgOptimize != null && bkgOptimize.IsBusy)
            {
                // The stopped worker is still finishing its pass; a second one would drive the
                // device beside it.
                MainWindow.ls.OptimizeMsg.Add(new AlarmMessage() { Message = "请等待……", Appeared = DateTime.Now });
            }
            else
            {
                // The worker starts before the flags below are armed. It reads them only after
                // InitParam and the baseline recording, which take several seconds of fixed
                // sleeps.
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

        /// <summary>
        /// This empties the optimisation message log shown in the window.
        /// </summary>
        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.OptimizeMsg.Clear();
        }
    }
}
