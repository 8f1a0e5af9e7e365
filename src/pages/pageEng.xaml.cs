/*
 * Backs the engineer page, whose controls read from and write to the shared MainWindow.ls object.
 * The constructor binds the layout to that object, reads numeric limits from LimitRange.xml, and
 * attaches range checks and tooltips to four text boxes. Almost every button handler only sets a
 * request flag or value on ls, so this page does no device input or output itself. A few handlers
 * first ask for a verify code, password or login in a dialog. The motion buttons are ignored
 * unless MainWindow.m_muSet is muIdle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace ralletia.pages
{
    public partial class PageEng : Page
    {
        /// <summary>
        /// Order matters here: InitializeComponent creates spMain and the text boxes before they
        /// are touched. Every Range node must parse before any binding is made.
        /// </summary>
        public PageEng()
        {
            InitializeComponent();
            spMain.DataContext = MainWindow.ls;

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the loader does not fetch external resources such as DTDs or
            // entities that the file refers to.
            xmlDoc.XmlResolver = null;
            // The file needs at least 17 Range nodes under /Limit/LimitRange, each with numeric
            // min and max attributes, because indices 0, 1, 10 and 16 are read below. Fewer nodes or
            // a missing attribute throws here and the page is not built.
            xmlDoc.Load("LimitRange.xml");
            // SelectNodes returns the Range nodes in document order, so list index i is the i-th
            // Range node in the file.
            string xPath = "/Limit/LimitRange/Range";
            XmlNodeList xml = xmlDoc.SelectNodes(xPath);


            // minList and maxList stay parallel: both get one entry per node in the same pass, so
            // minList[i] and maxList[i] are one range.
            List<float> minList = new List<float>();
            List<float> maxList = new List<float>();
            foreach(XmlNode node in xml)
            {
                // Invariant parsing reads "0.5" as one half whatever the system locale is. The
                // double is then narrowed to float, so a value such as 0.1 is kept as the nearest
                // float.
                minList.Add((float)Convert.ToDouble(node.Attributes["min"].Value, CultureInfo.InvariantCulture));
                maxList.Add((float)Convert.ToDouble(node.Attributes["max"].Value, CultureInfo.InvariantCulture));
            }

            // Each of the four fields follows the same pattern: a rule with one min/max pair from
            // the file, a binding to one ls property, and a tooltip showing that pair.
            InputRangeRuleF rangeLaserFreqSet = new InputRangeRuleF() { Min = minList[0], Max = maxList[0] };
            // With LostFocus the text is pushed to PrfW when the box loses focus, not on each
            // keystroke. If a validation rule fails, WPF keeps the value out of the source.
            Binding bdgLaserFreqSet = new Binding("PrfW")
            { Source = MainWindow.ls, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            // The rule has to be added before SetBinding, because WPF rejects changes to a binding
            // once it is in use.
            bdgLaserFreqSet.ValidationRules.Add(rangeLaserFreqSet);
            txtPrfW.SetBinding(TextBox.TextProperty, bdgLaserFreqSet);
            // float.ToString uses the current culture. For min 1 and max 200 the tooltip ends with
            // "1-200", but in a comma-decimal locale 0.5 shows as "0,5" even though the file is
            // parsed with invariant rules.
            txtPrfW.ToolTip = "频率范围为" + minList[0].ToString() + "-" + maxList[0].ToString();

            InputRangeRuleF rangePwmSet = new InputRangeRuleF() { Min = minList[1], Max = maxList[1] };
            Binding bdgPwmSet = new Binding("PwmW")
            { Source = MainWindow.ls, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            bdgPwmSet.ValidationRules.Add(rangePwmSet);
            txtPwmW.SetBinding(TextBox.TextProperty, bdgPwmSet);
            txtPwmW.ToolTip = "范围为" + minList[1].ToString() + "-" + maxList[1].ToString();

            Binding bdgLumRSet = new Binding("LumRW")
            { Source = MainWindow.ls, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            InputRangeRuleF rangeLumRSet = new InputRangeRuleF() { Min = minList[10], Max = maxList[10] };
            
            bdgLumRSet.ValidationRules.Add(rangeLumRSet);
            txtLumRW.SetBinding(TextBox.TextProperty, bdgLumRSet);
            txtLumRW.ToolTip = "范围为" + minList[10].ToString() + "-" + maxList[10].ToString();

            Binding bdgPwmPRSet = new Binding("PwmPRW")
            { Source = MainWindow.ls, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            // Index 16 is the power-ratio limit. Frequency uses index 0, PWM index 1 and brightness
            // index 10.
            InputRangeRuleF rangePwmPRSet = new InputRangeRuleF() { Min = minList[16], Max = maxList[16] };
            bdgPwmPRSet.ValidationRules.Add(rangePwmPRSet);
            txtPwmPRW.SetBinding(TextBox.TextProperty, bdgPwmPRSet);
            txtPwmPRW.ToolTip = "范围为" + minList[16].ToString() + "-" + maxList[16].ToString();
        }

        /// <summary>
        /// Handlers like this one only raise a flag on ls and return. They neither wait for nor
        /// check any result.
        /// </summary>
        private void BtnPrfW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPrfW = true;
        }

        private void BtnPwmW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPwmW = true;
        }

        private void BtnIdiW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiW = true;
        }

        /// <summary>
        /// The verify-code prompt appears only while ls.IsCodeUpdated is false.
        /// </summary>
        private void BtnTk1SetW_Click(object sender, RoutedEventArgs e)
        {
            // 作为上位机软件，只透传字符串到设备中进行校验。具体校验在设备中进行。
            if (!MainWindow.ls.IsCodeUpdated)
            {
                WriteVerify newWin = new WriteVerify();
                if (newWin.ShowDialog() == true)
                {
                    // Array.Copy copies exactly CtVerifyCode.Length elements into the existing
                    // array, so the reference held by ls stays the same. A dialog array shorter
                    // than that makes the copy throw.
                    Array.Copy(newWin.VerifyCode, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
                    MainWindow.ls.SetVerifyCode = true;  // 触发
                }
            }

            // This flag is raised in every case: when IsCodeUpdated was already true, when the
            // dialog was cancelled, or after the code was copied.
            MainWindow.ls.SetTk1SetW = true;
        }

        /// <summary>
        /// Same sequence as BtnTk1SetW: an optional verify-code prompt, then SetTk2SetW is raised
        /// whatever the dialog result.
        /// </summary>
        private void BtnTk2SetW_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.ls.IsCodeUpdated)
            {
                WriteVerify newWin = new WriteVerify();
                if (newWin.ShowDialog() == true)
                {
                    Array.Copy(newWin.VerifyCode, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
                    MainWindow.ls.SetVerifyCode = true;  // 触发
                }
            }

            MainWindow.ls.SetTk2SetW = true;
        }

        private void BtnIdiMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiMaxW = true;
        }
        private void BtnIdiAutoW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiAutoW = true;
        }

        //  TEV

        private void BtnTevMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTevMaxW = true;
        }
        private void BtnTevMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTevMinW = true;
        }

        // TLA
        private void BtnTlaSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaSetW = true;
        }
        private void BtnTlaMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaMaxW = true;
        }
        private void BtnTlaMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaMinW = true;
        }
        /// <summary>
        /// Raises the same flag as BtnTlaSetW_Click, so the two buttons have the same effect.
        /// </summary>
        private void BtnTlaW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaSetW = true;
        }

        // TLD
        private void BtnTldSetW_Click(object sender, RoutedEventArgs e)
        {
            // The handler name says TldSet, but the flag it raises is SetTldW.
            MainWindow.ls.SetTldW = true;
        }
        private void BtnTldMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTldMaxW = true;
        }
        private void BtnTldMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTldMinW = true;
        }

        private void BtnTstartupSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTstartupW = true;
        }

        private void Dio_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetDio = true;
        }
        private void QsExt_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetQsExt = true;
        }
        private void Qs_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetQs = true;
        }
        private void Sht_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetSht = true;
        }
        private void Mode_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetMode = true;
        }
        private void BtnRst_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetRst = true;
        }

        private void BtnFpsW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetFps = true;
        }

        private void BtnFplW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetFpl = true;
        }

        private void BtnStartupModeW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetDeviceModeW = true;
        }

        private void BtnRunModeW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetRunModeW = true;
        }

        private void BtnGateModeW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetGateMode = true;
        }

        private void BtnModuSelW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetModuSel = true;
        }

        /// <summary>
        /// Unlike the other buttons, this one calls MainWindow directly instead of raising a flag.
        /// </summary>
        private void BtnSelfTest_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.SelfTest();
        }

        /// <summary>
        /// Motion requests are accepted only when m_muSet is muIdle. A click at any other time is
        /// dropped, not queued, and must be repeated.
        /// </summary>
        private void BtnMoveF_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveF = true;
            }

        }

        private void BtnMoveB_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveB = true;
            }

        }

        private void BtnMotorZero_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMotorZero = true;
            }

        }

        private void BtnMicroMoveSetP_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMicroMoveF = true;
            }

        }

        private void BtnMicroMoveSetN_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMicroMoveB = true;
            }

        }

        private void BtnMotorStaW_Click(object sender, RoutedEventArgs e)
        {
            // The index goes in the high byte and the validity in the low byte. For index 3 and a
            // validity that converts to 1, the value is (3 << 8) + 1 = 769 = 0x0301. In the
            // default unchecked context, bits above 16 are dropped, so an index of 256 or more
            // loses its high part.
            MainWindow.ls.MotorStaW = (ushort)((MainWindow.ls.MotorStaIndx << 8) + Convert.ToUInt16(MainWindow.ls.MotorStaValid));
            // MotorStaW is written before the flag is raised, so the packed value is already in
            // place when the flag is set.
            MainWindow.ls.SetMotorSta = true;
        }

        private void BtnLaser_On_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLaserOn = true;
        }
        private void BtnLaser_Off_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLaserOff = true;
        }
        /// <summary>
        /// Toggles the page height between 600 and 660. Any other height, including NaN when no
        /// height was set, goes to 600. The event-args parameter is never read, which is why
        /// passing null works.
        /// </summary>
        private void AppendPage_Click(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Height == 600)
                Height = 660;
            else
                Height = 600;

        }

        /// <summary>
        /// The command is always enabled.
        /// </summary>
        private void AppendPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Runs the height toggle, passing null as the args.
        /// </summary>
        private void AppendPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            AppendPage_Click(this, null);
        }


        /// <summary>
        /// The dialog receives the current administrator password. Only when it reports Passed is
        /// the new password stored and written out with SaveParam. A failed or cancelled dialog
        /// leaves the password as it was.
        /// </summary>
        private void BtnChangePwd_Click(object sender, RoutedEventArgs e)
        {
            WinPwd newWin = new WinPwd();
            newWin.Title = "修改管理员密码";
            newWin.StrPwdOrg = MainWindow.ls.StrPwdSu;
            newWin.ShowDialog();

            if (newWin.Passed)
            {
                MainWindow.ls.StrPwdSu = newWin.StrPwdNew;
                MainWindow.ls.SaveParam();
            }

        }


        /// <summary>
        /// A clear request can start only from the Initial state. Once the code is copied, the
        /// state becomes WaitforWriteDone, and later clicks do nothing until the state returns to
        /// Initial. Unlike the Tk buttons, cancelling the dialog sends nothing.
        /// </summary>
        private void BtnClearEncryptTimer1_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.VerifyCodeStateClearTimer1 == VerifyCodeState.Initial)
            {
                WriteVerify newWin = new WriteVerify();
                if (newWin.ShowDialog() == true)
                {
                    Array.Copy(newWin.VerifyCode, 0, MainWindow.ls.VerifyCodeClearTimer1, 0, MainWindow.ls.VerifyCodeClearTimer1.Length);
                    MainWindow.ls.VerifyCodeStateClearTimer1 = VerifyCodeState.WaitforWriteDone;  // 触发
                }
            }
        }

        /// <summary>
        /// Same sequence as timer 1, using the timer-2 code array and state.
        /// </summary>
        private void BtnClearEncryptTimer2_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.VerifyCodeStateClearTimer2 == VerifyCodeState.Initial)
            {
                WriteVerify newWin = new WriteVerify();
                if (newWin.ShowDialog() == true)
                {
                    Array.Copy(newWin.VerifyCode, 0, MainWindow.ls.VerifyCodeClearTimer2, 0, MainWindow.ls.VerifyCodeClearTimer2.Length);
                    MainWindow.ls.VerifyCodeStateClearTimer2 = VerifyCodeState.WaitforWriteDone;  // 触发
                }
            }
        }

        private void btnLumRW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLumRW = true;
        }

        private void btnExtModeW_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. The unchecked cast turns that into
            // 65535 before the flag is raised.
            MainWindow.ls.ExtModeW = (ushort)cmbExtModeW.SelectedIndex;
            MainWindow.ls.SetExtMode = true;
        }

        private void btnFixedPWMSW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPWMMode = true;
        }

        /// <summary>
        /// Login is offered only when the current level is below ulOpti, compared by the enum's
        /// numeric order. After the dialog closes, the new level decides the layout: ulUpg shows
        /// only the upgrade tab (width 800, selection index 3), and ulOpti shows only the optimise
        /// tab (width 800, selection index 4). Any other result leaves the tabs as they were.
        /// </summary>
        private void btnOptimize_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.UserLevel <  UsrLvl.ulOpti)
            {
                WinLogin newWin = new WinLogin();
                newWin.Title = "User Login";
                newWin.ShowDialog();

                if (MainWindow.ls.UserLevel == UsrLvl.ulUpg)
                {
                    // The other tabs are hidden and given width 0, so only the chosen tab's header
                    // takes space.
                    MainWindow.ls.tabItemUserVis = "Hidden"; MainWindow.ls.tabItemEngVis = "Hidden";
                    MainWindow.ls.tabItemDevVis = "Hidden"; MainWindow.ls.tabItemUpgVis = "Visible";
                    MainWindow.ls.tabItemUserWidth = 0;  MainWindow.ls.tabItemEngWidth = 0;
                    MainWindow.ls.tabItemDevWidth = 0;  MainWindow.ls.tabItemUpgWidth = 800;
                    MainWindow.ls.tabItemOptiWidth = 0;
                    MainWindow.ls.LeftTabControlSel = 3;
                }
                else if (MainWindow.ls.UserLevel == UsrLvl.ulOpti)
                {
                    MainWindow.ls.tabItemUserVis = "Hidden"; MainWindow.ls.tabItemEngVis = "Hidden";
                    MainWindow.ls.tabItemDevVis = "Hidden"; MainWindow.ls.tabItemUpgVis = "Hidden";
                    MainWindow.ls.tabItemOptiVis = "Visible";
                    MainWindow.ls.tabItemUserWidth = 0; MainWindow.ls.tabItemEngWidth = 0;
                    MainWindow.ls.tabItemDevWidth = 0; MainWindow.ls.tabItemUpgWidth = 0;
                    MainWindow.ls.tabItemOptiWidth = 800;
                    MainWindow.ls.LeftTabControlSel = 4;
                }
            }
        }

        private void btnPwmPRW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPwmPowerRatio = true;
        }

        private void txtLumRW_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Raises SetIndicMode, following the same flag pattern as the other write buttons.
        /// </summary>
        private void btnIndicModeW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIndicMode = true;
        }
    }
}
