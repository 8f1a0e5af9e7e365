/*
 * Serves as the code-behind for an advanced settings page whose text boxes and buttons all work
 * through the shared object MainWindow.ls. The constructor reads min/max pairs from LimitRange.xml
 * and binds each text box to an ls property, using a range rule built from one of those pairs or
 * from fixed bounds. A typed value reaches ls only after the box loses focus and the rule accepts
 * it. Each button handler then mostly just raises a request flag or sets a state on ls, so the
 * page itself sends nothing to the device. Some handlers first show a modal dialog: a verification
 * code, a login or a password. Motion requests are dropped unless MainWindow.m_muSet is idle.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

namespace ralletia.pages
{
    /// <summary>
    /// PageAdv.xaml 的交互逻辑
    /// </summary>
    public partial class PageAdv : Page
    {
        private ManualResetEvent manualReset = new ManualResetEvent(true);
        
        public PageAdv()
        {
            InitializeComponent();
            // Setting the DataContext on spMain lets XAML bindings inside that panel resolve
            // against ls. The explicit bindings below set Source themselves and do not rely on it.
            spMain.DataContext = MainWindow.ls;

            #region XML LIMIT SET
            // The constructor needs the limits file before any range rule can be built. A missing
            // or malformed LimitRange.xml throws here, and the page is never constructed.
            XmlDocument XmlDoc = new XmlDocument();
            // With a null resolver, XmlDocument does not fetch external DTDs or entities that the
            // file refers to.
            XmlDoc.XmlResolver = null;
            // The path is relative, so it resolves against the process's current working
            // directory, not the executable's folder.
            XmlDoc.Load("LimitRange.xml");
            string strXpath = "/Limit/LimitRange/Range";
            // Every Range element under /Limit/LimitRange yields one min/max pair. The pairs stay
            // in document order, so a pair's position in the file is the index used below.
            XmlNodeList nodeList = XmlDoc.SelectNodes(strXpath);

            // ListMin and ListMax are parallel: entry i of each comes from the same Range element.
            // The highest index read below is 16, so the file needs at least 17 Range elements or
            // the constructor throws ArgumentOutOfRangeException.
            List<float> ListMin = new List<float>();
            List<float> ListMax = new List<float>();
            foreach (XmlNode xn in nodeList)
            {
                // Parsing uses the invariant culture, so the file must use '.' as the decimal
                // separator whatever the machine's locale. A missing attribute throws a
                // NullReferenceException, and non-numeric text throws a FormatException. The
                // double is narrowed to float, so min="0.1" becomes the nearest float.
                ListMin.Add((float)Convert.ToDouble(xn.Attributes["min"].Value, CultureInfo.InvariantCulture));
                ListMax.Add((float)Convert.ToDouble(xn.Attributes["max"].Value, CultureInfo.InvariantCulture));
            }

            //Prf
            InputRangeRuleF Prf = new InputRangeRuleF { Min = ListMin[0], Max = ListMax[0] };
            // Every binding here uses LostFocus, so ls is updated only when the box loses focus.
            // The validation rules run before that update, and a rejected value leaves the ls
            // property unchanged while WPF flags the box as invalid.
            Binding bindingPrf = new Binding("PrfW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // Each rule is a separate InputRangeRuleF here. Several boxes further down share one
            // instance (tempMin, tempMax, tempMax2, TempSet), and those boxes therefore always
            // check the same bounds.
            bindingPrf.ValidationRules.Add(Prf);
            this.txtPrfW.SetBinding(TextBox.TextProperty, bindingPrf);

            //Pwm
            Binding bindingPwm = new Binding("PwmW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            InputRangeRuleF pwm = new InputRangeRuleF { Min = ListMin[1], Max = ListMax[1] };
            bindingPwm.ValidationRules.Add(pwm);
            this.txtPwmW.SetBinding(TextBox.TextProperty, bindingPwm);

            //Lum
            Binding bindingLUM = new Binding("LumRW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // The LumRW box takes its bounds from index 10, not the next index in order. The
            // limits are picked by fixed position, not by the order of the bindings.
            InputRangeRuleF lum = new InputRangeRuleF { Min = ListMin[10], Max = ListMax[10] };
            bindingLUM.ValidationRules.Add(lum);
            this.txtLumRW.SetBinding(TextBox.TextProperty, bindingLUM);

            //idi
            InputRangeRuleF idi = new InputRangeRuleF { Min = ListMin[2], Max = ListMax[2] };
            Binding bindingIdiW = new Binding("IdiW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            bindingIdiW.ValidationRules.Add(idi);
            this.txtIdiW.SetBinding(TextBox.TextProperty, bindingIdiW);

            // Id2W uses index 12. This is a separate pair from IdiW, so each box can have
            // different bounds.
            InputRangeRuleF id2 = new InputRangeRuleF { Min = ListMin[12], Max = ListMax[12] };
            Binding bindingId2W = new Binding("Id2W")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            bindingId2W.ValidationRules.Add(id2);
            this.txtId2W.SetBinding(TextBox.TextProperty, bindingId2W);

            //TempMin
            InputRangeRuleF tempMin = new InputRangeRuleF { Min = ListMin[6], Max = ListMax[6] };
            // tempMax reads index 8 and tempMax2 reads index 7. tempMax2 checks TevMaxW and
            // TlaMaxW, while tempMax checks TldMaxW and Tld2MaxW.
            InputRangeRuleF tempMax = new InputRangeRuleF { Min = ListMin[8], Max = ListMax[8] };
            InputRangeRuleF tempMax2 = new InputRangeRuleF { Min = ListMin[7], Max = ListMax[7] };
            // TempSet (index 5) is shared by every *SetW temperature box from TlaSetW through
            // Tld2SetW. The two tank set points use their own pairs, index 3 and index 4.
            InputRangeRuleF TempSet = new InputRangeRuleF { Min = ListMin[5], Max = ListMax[5] };

            Binding bindingTk1 = new Binding("Tk1SetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            InputRangeRuleF wellTank1 = new InputRangeRuleF { Min = ListMin[3], Max = ListMax[3] };
            bindingTk1.ValidationRules.Add(wellTank1);
            this.txtTk1SetW.SetBinding(TextBox.TextProperty, bindingTk1);

            //Tk2Set
            Binding bindingTk2 = new Binding("Tk2SetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            InputRangeRuleF wellTank2 = new InputRangeRuleF { Min = ListMin[4], Max = ListMax[4] };
            bindingTk2.ValidationRules.Add(wellTank2);
            this.txtTk2SetW.SetBinding(TextBox.TextProperty, bindingTk2);
            Binding bindingTevMinW = new Binding("TevMinW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // TevMinW, TlaMinW, TldMinW and Tld2MinW all check against the same tempMin pair
            // (index 6).
            bindingTevMinW.ValidationRules.Add(tempMin);
            this.txtTevMinW.SetBinding(TextBox.TextProperty, bindingTevMinW);

            Binding bindingTlaMinW = new Binding("TlaMinW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTlaMinW.ValidationRules.Add(tempMin);
            this.txtTlaMinW.SetBinding(TextBox.TextProperty, bindingTlaMinW);

            Binding bindingTevMax = new Binding("TevMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTevMax.ValidationRules.Add(tempMax2);
            this.txtTevMaxW.SetBinding(TextBox.TextProperty, bindingTevMax);

            Binding bindingTlaMaxW = new Binding("TlaMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTlaMaxW.ValidationRules.Add(tempMax2);
            this.txtTlaMaxW.SetBinding(TextBox.TextProperty, bindingTlaMaxW);

            Binding bindingTlaSetW = new Binding("TlaSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTlaSetW.ValidationRules.Add(TempSet);
            this.txtTlaSetW.SetBinding(TextBox.TextProperty, bindingTlaSetW);

            Binding bindingTldSetW = new Binding("TldSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTldSetW.ValidationRules.Add(TempSet);
            this.txtTldSetW.SetBinding(TextBox.TextProperty, bindingTldSetW);

            Binding bindingTmotSetW = new Binding("TmotSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTmotSetW.ValidationRules.Add(TempSet);
            this.txtTmotSetW.SetBinding(TextBox.TextProperty, bindingTmotSetW);

            Binding bindingTqdSetW = new Binding("TqdSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTqdSetW.ValidationRules.Add(TempSet);
            this.txtTqdSetW.SetBinding(TextBox.TextProperty, bindingTqdSetW);


            Binding bindingTqswSetW = new Binding("TqswSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTqswSetW.ValidationRules.Add(TempSet);
            this.txtTqswSetW.SetBinding(TextBox.TextProperty, bindingTqswSetW);

            Binding bindingTstartupSetW = new Binding("TstartupSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTstartupSetW.ValidationRules.Add(TempSet);
            this.txtTstartupSetW.SetBinding(TextBox.TextProperty, bindingTstartupSetW);

            Binding bindingTld2SetW = new Binding("Tld2SetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTld2SetW.ValidationRules.Add(TempSet);
            this.txtTld2SetW.SetBinding(TextBox.TextProperty, bindingTld2SetW);

            //humidity
            InputRangeRuleF humiditySet = new InputRangeRuleF { Min = 1, Max = 1000 };
            Binding bindingHumiditySetW = new Binding("HumiditySetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingHumiditySetW.ValidationRules.Add(humiditySet);
            this.txtHumiditySetW.SetBinding(TextBox.TextProperty, bindingHumiditySetW);

            //Templd
            Binding bindingTldMinW = new Binding("TldMinW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTldMinW.ValidationRules.Add(tempMin);
            this.txtTldMinW.SetBinding(TextBox.TextProperty, bindingTldMinW);

            Binding bindingTldMaxW = new Binding("TldMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTldMaxW.ValidationRules.Add(tempMax);
            this.txtTldMaxW.SetBinding(TextBox.TextProperty, bindingTldMaxW);
            Binding bindingTld2MinW = new Binding("Tld2MinW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTld2MinW.ValidationRules.Add(tempMin);
            this.txtTld2MinW.SetBinding(TextBox.TextProperty, bindingTld2MinW);

            Binding bindingTld2MaxW = new Binding("Tld2MaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            bindingTld2MaxW.ValidationRules.Add(tempMax);
            this.txtTld2MaxW.SetBinding(TextBox.TextProperty, bindingTld2MaxW);

            // The bindings from IdiMaxW through LD_VSetW have no validation rule. Any text that
            // WPF can convert to the property's type is written to ls without a range check.
            Binding bindingIDIMaxW = new Binding("IdiMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtIdiMaxW.SetBinding(TextBox.TextProperty, bindingIDIMaxW);

            Binding bindingIDIAutoW = new Binding("IdiAutoW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtIdiAutoW.SetBinding(TextBox.TextProperty, bindingIDIAutoW);

            Binding bindingId2MaxW = new Binding("Id2MaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtId2MaxW.SetBinding(TextBox.TextProperty, bindingId2MaxW);

            Binding bindingId2AutoW = new Binding("Id2AutoW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtId2AutoW.SetBinding(TextBox.TextProperty, bindingId2AutoW);

            Binding bindingIIndicI1W = new Binding("IIndicI1W")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtIndicI1W.SetBinding(TextBox.TextProperty, bindingIIndicI1W);

            Binding bindingIIndicI2W = new Binding("IIndicI2W")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtIndicI2W.SetBinding(TextBox.TextProperty, bindingIIndicI2W);

            Binding bindingLD_VMaxW = new Binding("LD_VMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtLD_VMaxW.SetBinding(TextBox.TextProperty, bindingLD_VMaxW);

            Binding bindingLD_VSetW = new Binding("LD_VSetW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            txtLD_VSetW.SetBinding(TextBox.TextProperty, bindingLD_VSetW);

            Binding bindingFplW = new Binding("FplW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            // FplW uses InputRangeRuleU, a rule type separate from InputRangeRuleF, with fixed
            // bounds of 0 to 100 instead of values from the file.
            InputRangeRuleU fplLimit = new InputRangeRuleU { Min = 0, Max = 100 };
            bindingFplW.ValidationRules.Add(fplLimit);
            this.txtFplW.SetBinding(TextBox.TextProperty, bindingFplW);

            // Pul and PulCol both use index 9, each with its own rule instance, so the two boxes
            // always share the same bounds.
            InputRangeRuleU PulseRang = new InputRangeRuleU { Min = ListMin[9], Max = ListMax[9] };
            Binding bindingPulW = new Binding("Pul")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            bindingPulW.ValidationRules.Add(PulseRang);
            this.txtPulW.SetBinding(TextBox.TextProperty, bindingPulW);

            InputRangeRuleU PulseRang2 = new InputRangeRuleU { Min = ListMin[9], Max = ListMax[9] };
            Binding bindingPulWCol = new Binding("PulCol")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            bindingPulWCol.ValidationRules.Add(PulseRang2);
            this.txtPulWCol.SetBinding(TextBox.TextProperty, bindingPulWCol);

            InputRangeRuleU motoRang = new InputRangeRuleU { Min = 0, Max = 12 };
            // This binding sets no Source and no trigger. It resolves against txtMotorStaIndx's
            // DataContext and uses TextBox.Text's default LostFocus trigger. The fixed range 0..12
            // keeps the index small enough for the high byte packed in BtnMotorStaW_Click.
            Binding bindingMotoSt = new Binding("MotorStaIndx");
            bindingMotoSt.ValidationRules.Add(motoRang);
            this.txtMotorStaIndx.SetBinding(TextBox.TextProperty, bindingMotoSt);

            Binding bindingFPSWidth = new Binding("PWMModeSW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // PWMModeSW and LFREQW (the next binding) both use index 11, each with its own rule
            // instance.
            InputRangeRuleF fpsMode = new InputRangeRuleF { Min = ListMin[11], Max = ListMax[11] };
            bindingFPSWidth.ValidationRules.Add(fpsMode);
            this.txtFPSWidth.SetBinding(TextBox.TextProperty, bindingFPSWidth);

            Binding bindingLFREQ = new Binding("LFREQW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            InputRangeRuleF lfreq = new InputRangeRuleF { Min = ListMin[11], Max = ListMax[11] };
            bindingLFREQ.ValidationRules.Add(lfreq);
            this.txtLFREQ.SetBinding(TextBox.TextProperty, bindingLFREQ);

            Binding bindingTPointW = new Binding("MotorTimeW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // MotorTimeW and ColumnsMaxW (the next binding) both use index 14.
            InputRangeRuleF motorTime = new InputRangeRuleF { Min = ListMin[14], Max = ListMax[14] };
            bindingTPointW.ValidationRules.Add(motorTime);
            this.txtTransPointW.SetBinding(TextBox.TextProperty, bindingTPointW);

            Binding bindingTransColW = new Binding("ColumnsMaxW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            InputRangeRuleF columnsMax = new InputRangeRuleF { Min = ListMin[14], Max = ListMax[14] };
            bindingTransColW.ValidationRules.Add(columnsMax);
            this.txtTransColumnsMax.SetBinding(TextBox.TextProperty, bindingTransColW);


            Binding bindingPwmPRW = new Binding("PwmPRW")
            {
                Source = MainWindow.ls,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            };
            // PwmPRW uses index 16, the highest index this constructor reads from the limits file.
            InputRangeRuleF pwmPowerRatio = new InputRangeRuleF { Min = ListMin[16], Max = ListMax[16] };
            bindingPwmPRW.ValidationRules.Add(pwmPowerRatio);
            this.txtPwmPRW.SetBinding(TextBox.TextProperty, bindingPwmPRW);
            #endregion XML LIMIT SET
        }




        // L I M I T   F R O N T    P A G E 
        #region

        private void BtnPrfW_Click(object sender, RoutedEventArgs e)
        {
            // The click only raises SetPrfW. The value sent is whatever PrfW already holds, which
            // is the last text that passed validation when its box lost focus.
            MainWindow.ls.SetPrfW = true;
        }

        // power
        private void BtnPwmW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPwmW = true;
        }

        // idi
        private void BtnIdiW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiW = true;
        }

        // tank
        private void BtnTk1SetW_Click(object sender, RoutedEventArgs e)
        {
            // The code prompt appears only while IsCodeUpdated is false. Once the code is updated,
            // the tank set point is requested directly.
            if (!MainWindow.ls.IsCodeUpdated)
            {
                WriteVerify winEncrpty = new WriteVerify();
                if (winEncrpty.ShowDialog() == true)
                {
                    // The copy length is set by CtVerifyCode, so the dialog's VerifyCode must have
                    // at least that many elements, or Array.Copy throws.
                    Array.Copy(winEncrpty.VerifyCode, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
                    // SetVerifyCode is raised before SetTk1SetW, so both requests are pending
                    // together after a confirmed dialog.
                    MainWindow.ls.SetVerifyCode = true;
                }
            }
            // SetTk1SetW is raised even when the dialog is cancelled or IsCodeUpdated is already
            // true. In those cases only the verify step is skipped.
            MainWindow.ls.SetTk1SetW = true;
        }

        /// <summary>
        /// Works the same way as BtnTk1SetW_Click, but ends by requesting the second tank set
        /// point.
        /// </summary>
        private void BtnTk2SetW_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.ls.IsCodeUpdated)
            {
                WriteVerify winEncrpty = new WriteVerify();
                if (winEncrpty.ShowDialog() == true)
                {
                    Array.Copy(winEncrpty.VerifyCode, 0, MainWindow.ls.CtVerifyCode, 0, MainWindow.ls.CtVerifyCode.Length);
                    MainWindow.ls.SetVerifyCode = true;
                }
            }
            // As in the tank 1 handler, this flag is set whatever the dialog result was.
            MainWindow.ls.SetTk2SetW = true;
        }

        /// <summary>
        /// The IdiMaxW value has no validation rule, so whatever value last converted from its box
        /// is the one requested.
        /// </summary>
        private void BtnIdiMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiMaxW = true;
        }

        private void BtnIdiAutoW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIdiAutoW = true;
        }

        /// <summary>
        /// The LD_V set and max values are bound without range rules, so these two flags request
        /// whatever converted value ls holds.
        /// </summary>
        private void btnLD_VSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLD_VSetW = true;
        }

        private void btnLD_VMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLD_VMaxW = true;
        }
        #endregion


        // TEMP TANK1
        #region

        // tevMax
        private void BtnTevMaxW_Click(object sender, RoutedEventArgs e)
        {
            // Raises the request for the evaporator maximum. Its box is checked against tempMax2
            // (index 7).
            MainWindow.ls.SetTevMaxW = true;
        }

        // tevMin
        private void BtnTevMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTevMinW = true;
        }

        // tlaSetW
        private void BtnTlaSetW_Click(object sender, RoutedEventArgs e)
        {
            // BtnTlaSetW_Click and BtnTlaW_Click both raise the same SetTlaSetW flag, so either
            // button requests the same write.
            MainWindow.ls.SetTlaSetW = true;
        }

        // tlaMaxW
        private void BtnTlaMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaMaxW = true;
        }

        // tlaMinW
        private void BtnTlaMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaMinW = true;
        }

        // tlaW
        private void BtnTlaW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTlaSetW = true;
        }

        // tldSetW
        private void BtnTldSetW_Click(object sender, RoutedEventArgs e)
        {
            // The flag raised is SetTldW, while the bound property is TldSetW. Both names belong
            // to ls, and the click only raises the flag.
            MainWindow.ls.SetTldW = true;
        }

        // tldMaxW
        private void BtnTldMaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTldMaxW = true;
        }

        // tldMinW
        private void BtnTldMinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTldMinW = true;
        }

        // TstartupSetW
        private void BtnTstartupSetW_Click(object sender, RoutedEventArgs e)
        {
            // The same SetTstartupW flag is also raised by btnTstartup_Click.
            MainWindow.ls.SetTstartupW = true;
        }
        #endregion


        /// <summary>
        /// Dio through Mode raise flags only. Their values come from XAML bindings that set no rule
        /// in this constructor.
        /// </summary>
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

        /// <summary>
        /// Raises the reset request flag. This page does not clear it again.
        /// </summary>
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

        private void BtnSelfTest_Click(object sender, RoutedEventArgs e)
        {
            // Unlike most buttons here, self-test calls a static MainWindow method directly
            // instead of raising a flag.
            MainWindow.SelfTest();
        }

        private void BtnMoveF_Click(object sender, RoutedEventArgs e)
        {
            // A move request is accepted only when no motion update is in progress (m_muSet is
            // muIdle). Otherwise the click is silently ignored, and nothing queues the request for
            // later.
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveF = true;
            }
        }

        /// <summary>
        /// Has the same idle guard as the forward move.
        /// </summary>
        private void BtnMoveB_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveB = true;
            }
        }

        private void BtnMotorZero_Click(object sender, RoutedEventArgs e)
        {
            // The zero request is available only by logging in from a level other than ulZero. A
            // click made while the level is already ulZero skips the whole block and does nothing.
            if (MainWindow.ls.UserLevel != UsrLvl.ulZero)
            {
                WinLogin winLogin = new WinLogin();
                winLogin.Title = "User Login";
                // ShowDialog blocks until the login window closes. The login result is read
                // afterwards from MainWindow.ls.UserLevel, not from the dialog's return value.
                winLogin.ShowDialog();
                if (MainWindow.ls.UserLevel == UsrLvl.ulZero)
                {
                    if (MainWindow.m_muSet == MoveUpdate.muIdle)
                    {
                        // The zero request and the drop back to ulMove happen together, so one
                        // successful login allows only one zeroing. If m_muSet is not idle, no
                        // request is raised and the level stays at ulZero.
                        MainWindow.ls.BMotorZero = true;
                        MainWindow.ls.UserLevel = UsrLvl.ulMove;
                    }
                }
            }
        }

        /// <summary>
        /// Column moves use the same idle guard as the row moves above.
        /// </summary>
        private void BtnMoveColF_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveColF = true;
            }
        }

        private void BtnMoveColB_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMoveColB = true;
            }
        }

        /// <summary>
        /// The micro-move buttons for both axes follow the same pattern: one flag per direction,
        /// raised only while m_muSet is muIdle.
        /// </summary>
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

        private void BtnMicroMoveSetColP_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMicroMoveColF = true;
            }
        }

        private void BtnMicroMoveSetColN_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_muSet == MoveUpdate.muIdle)
            {
                MainWindow.ls.BMicroMoveColB = true;
            }
        }

        /// <summary>
        /// Packs the station index into the high byte and the valid value into the low byte of a
        /// 16-bit word. For example, index 3 with a valid value of 1 gives (3 &lt;&lt; 8) + 1 = 769
        /// (0x0301).
        /// </summary>
        private void BtnMotorStaW_Click(object sender, RoutedEventArgs e)
        {
            // The index rule caps MotorStaIndx at 12, so the high byte cannot overflow. A valid
            // value above 255 would carry into the index byte, and the ushort cast drops anything
            // past 16 bits.
            MainWindow.ls.MotorStaW = (ushort)((MainWindow.ls.MotorStaIndx << 8) + Convert.ToUInt16(MainWindow.ls.MotorStaValid));
            // The packed word is stored before the flag is raised, so MotorStaW already holds the
            // new value by the time SetMotorSta is set.
            MainWindow.ls.SetMotorSta = true;
        }


        private void BtnSysStart_Click(object sender, RoutedEventArgs e)
        {
            // PwrW is written before SetPwr. SetPwr is a number, not a flag: start uses 2 and
            // close uses 1, and PwrW carries 1 or 0 to match.
            MainWindow.ls.PwrW = 1;
            MainWindow.ls.SetPwr = 2;
        }

        private void BtnSysClose_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.PwrW = 0;
            MainWindow.ls.SetPwr = 1;
        }

        //Append this page when ctrl + m
        private void AppendPage_Click(object sender, CanExecuteRoutedEventArgs e)
        {
            // Toggles the page height between 600 and 660. Any height other than 600 (for example
            // 660, or a value set elsewhere) is reset to 600.
            if (this.Height == 600)
                this.Height = 660; //For the debug information to see
            else
                this.Height = 600;
        }

        private void AppendPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command can always run, so Ctrl+M is never disabled by this page.
            e.CanExecute = true;
        }

        private void AppendPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The handler ignores both of its arguments, which is why passing null event args is
            // acceptable.
            AppendPage_Click(this, null);
        }

        //change admin password
        private void BtnChangePwd_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the current password so it can check it. Passed is read after
            // the modal dialog closes.
            WinPwd winPwd = new WinPwd();
            winPwd.Title = "修改管理员密码";
            winPwd.StrPwdOrg = MainWindow.ls.StrPwdSu;
            winPwd.ShowDialog();
            if (winPwd.Passed)
            {
                // The new password is stored in ls and then saved with SaveParam, so it outlasts
                // the session. If Passed is false, nothing changes and nothing is saved.
                MainWindow.ls.StrPwdSu = winPwd.StrPwdNew;
                MainWindow.ls.SaveParam();
            }
        }

        private void BtnClearEncryptTimer1_Click(object sender, RoutedEventArgs e)
        {
            // The Initial-state check prevents a second prompt while an earlier clear request is
            // still pending. After WaitforWriteDone is set, clicks are ignored until the state
            // goes back to Initial.
            if (MainWindow.ls.VerifyCodeStateClearTimer1 == VerifyCodeState.Initial)
            {
                // Timer 1 uses PasswordVerification and its PassWord array, while timer 2 and the
                // tamper clear use WriteVerify and VerifyCode.
                PasswordVerification winEncrpty = new PasswordVerification();
                winEncrpty.Title = "密码验证";
                if (winEncrpty.ShowDialog() == true)
                {
                    // The copy length comes from the destination, so PassWord must have at least
                    // as many elements as VerifyCodeClearTimer1.
                    Array.Copy(winEncrpty.PassWord, 0, MainWindow.ls.VerifyCodeClearTimer1, 0, MainWindow.ls.VerifyCodeClearTimer1.Length);
                    MainWindow.ls.VerifyCodeStateClearTimer1 = VerifyCodeState.WaitforWriteDone;
                }
            }
        }

        private void BtnClearEncryptTimer2_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ls.VerifyCodeStateClearTimer2 == VerifyCodeState.Initial)
            {
                WriteVerify winEncrpty = new WriteVerify();
                if (winEncrpty.ShowDialog() == true)
                {
                    Array.Copy(winEncrpty.VerifyCode, 0, MainWindow.ls.VerifyCodeClearTimer2, 0, MainWindow.ls.VerifyCodeClearTimer2.Length);
                    // Moving the state to WaitforWriteDone both queues the request and blocks
                    // further timer 2 prompts until the state returns to Initial.
                    MainWindow.ls.VerifyCodeStateClearTimer2 = VerifyCodeState.WaitforWriteDone;
                }
            }
        }

        private void btnLumRW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLumRW = true;
        }

        private void btnTamperClear_Click(object sender, RoutedEventArgs e)
        {
            // The tamper clear uses its own state and code buffer, so it can be pending at the
            // same time as either timer clear.
            if (MainWindow.ls.VerifyCodeStateClearTamper == VerifyCodeState.Initial)
            {
                WriteVerify winEncrpty = new WriteVerify();
                if (winEncrpty.ShowDialog() == true)
                {
                    Array.Copy(winEncrpty.VerifyCode, 0, MainWindow.ls.VerifyCodeClearTamper, 0, MainWindow.ls.VerifyCodeClearTamper.Length);
                    MainWindow.ls.VerifyCodeStateClearTamper = VerifyCodeState.WaitforWriteDone;
                }
            }
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            WinUpgrade winUpgrade = new WinUpgrade();
            // The upgrade window is modal, so the page stays blocked until it closes.
            winUpgrade.ShowDialog();
        }

        private void btnMonitor_Click(object sender, RoutedEventArgs e)
        {
            WinLightningChart winLightning = new WinLightningChart();
            // Show is modeless, so each click opens another monitor window alongside the page.
            winLightning.Show();
        }

        /// <summary>
        /// The PWM mode and LFREQ flags send values that were checked against the same limit pair
        /// (index 11).
        /// </summary>
        private void btnFPSWidth_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPWMMode = true;
        }

        private void btnLFREQ_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLFREQ = true;
        }

        private void btnQDriverMode_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetQDriverModeW = true;
        }

        private void btnLD_VMode_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetLD_VModeW = true;
        }

        private void btnQS_Type_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetQS_TYPEW = true;
        }

        /// <summary>
        /// The next few handlers each raise one flag for a value bound in XAML, with no rule set in
        /// this constructor.
        /// </summary>
        private void btnLF_enable_Click(object sender, RoutedEventArgs e)
        {

            MainWindow.ls.SetLF_EnableW = true;
        }

        private void btnId2W_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetId2W = true;
        }
        private void btnTld2SetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTld2W = true;
        }

        private void btnPowerSetW_Click(object sender, RoutedEventArgs e)
        {
            // The PowerSetW request has no matching binding in this constructor.
            MainWindow.ls.SetPowerW = true;
        }

        private void btnTstartup_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTstartupW = true;
        }

        private void btnHumiditySetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetHumidityW = true;
        }

        private void btnTld2MinW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTld2MinW = true;
        }

        private void btnTld2MaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTld2MaxW = true;
        }

        private void btnId2MaxW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetId2MaxW = true;

        }

        private void btnId2AutoW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetId2AutoW = true;
        }

        private void btnOptimize_Click(object sender, RoutedEventArgs e)
        {
            WinOptimize winOpt = new WinOptimize();
            // Modal, like the upgrade window.
            winOpt.ShowDialog();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // The button's own label serves as the pause state. When it shows the first label, the
            // shared MainWindow.manualReset is reset and the label switches; any other content
            // counts as paused. If the label text in XAML changes, the first click takes the
            // resume branch.
            if ("暂停".Equals(btnPause.Content))
            {
                // MainWindow.manualReset is static and shared with the rest of the program. Reset
                // leaves it unsignalled, so any thread calling WaitOne on it blocks until Set is
                // called.
                MainWindow.manualReset.Reset();
                btnPause.Content = "继续";
            }
            else
            {
                // Set signals the event again and releases any threads waiting on it.
                MainWindow.manualReset.Set();
                btnPause.Content = "暂停";
            }
        }

        private void btnTransPointW_Click(object sender, RoutedEventArgs e)
        {
            // MotorTimeW and ColumnsMaxW (requested by the next handler) were both checked against
            // the same pair (index 14).
            MainWindow.ls.SetMotorTime = true;
        }

        private void btnTransColumnsMax_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetColumnsMax = true;
        }

        private void btnLoginMove_Click(object sender, RoutedEventArgs e)
        {
            WinLogin winLogin = new WinLogin();
            winLogin.Title = "User Login";
            // The login result is read from UserLevel after the dialog closes. Only ulMove reveals
            // the move panel, and any other level leaves both visibilities as they were.
            winLogin.ShowDialog();
            if (MainWindow.ls.UserLevel == UsrLvl.ulMove)
            {
                // The visibilities are set as strings. "Hidden" keeps the login button's layout
                // space, unlike "Collapsed" would.
                MainWindow.ls.SPMoveVis = "Visible"; 
                MainWindow.ls.btnLoginMoveVis = "Hidden";
            }
        }

        private void btnErrorMemory_Click(object sender, RoutedEventArgs e)
        {
            // Raises a read request for the device's error memory. Any result comes back through
            // ls, not through this page.
            MainWindow.ls.SetReadErrorMemory = true;
        }

        private void btnMoniPower_Click(object sender, RoutedEventArgs e)
        {
            FormMonitor formMonitor = new FormMonitor();
            // Modeless, so repeated clicks open several monitor forms.
            formMonitor.Show();
        }

        private void btnEPulseMode_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetEPulseMode = true;
        }

        private void btnPwmPRW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetPwmPowerRatio = true;
        }

        //// QSWitch温度
        private void BtnQSWTldSetW_Click(object sender, RoutedEventArgs e)
        {
            // The QSWitch, QDriver and MOT temperature buttons raise their own flags. Their values
            // were all checked against the shared TempSet pair (index 5).
            MainWindow.ls.SetTqswW = true;
        }

        //// QDriver温度
        private void BtnQDTldSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTqdW = true;
        }

        // MOT温度
        private void BtnMOTTldSetW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetTmotW = true;
        }

        private void txtTldSetW_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void txtPwmPRW_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #region INTERLOCK

        private void btnInterlockW_Click(object sender, RoutedEventArgs e)
        {
            // Raises the interlock request with no prompt or state check, unlike the
            // verification-code handlers above.
            MainWindow.ls.SetInterLock = true;
        }

        #endregion

        /// <summary>
        /// The I2 and I1 indicator values are bound without range rules. These flags send whatever
        /// converted value ls holds.
        /// </summary>
        private void btnIndciI2W_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIndicI2W = true;
        }

        private void btnIndicI1W_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ls.SetIndicI1W = true;
        }
    }
}
