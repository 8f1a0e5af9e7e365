/*
 * Holds the state of one laser device for a WPF view, as a long list of properties. Each property
 * is backed by its own private field and raises PropertyChanged through SetProperty only when the
 * new value differs from the stored one. Many values come in twins, a plain name and one ending in
 * W (or SW), each with its own field, alongside public bool Set flags and verify-code arrays that
 * this class only stores and never reads. OpenParam and SaveParam move six access-level passwords
 * between the properties and config.xml: HashPwd turns plain text into salted PBKDF2 hashes when
 * saving, and CheckPwd compares an entry against either form. Alarm, setting, burning and optimize
 * messages sit in four AlarmMessage collections, and SeriesCollection with Labels carry chart
 * data.
 */
using System;
using System.Collections.Generic;

using System.Windows.Documents;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;

using System.Xml.Linq;

using LiveCharts;
using System.Diagnostics;


namespace ralletia
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand, and every notifying setter goes through
    /// SetProperty near the end of the class. Changing the equality test or the event raising there
    /// therefore changes the behaviour of every bound property at once.
    /// </summary>
    public class LaserController : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields for the first group of device values. Within this class each is written
        /// only through the property of the matching name, so a binding sees a change only when
        /// code assigns the property.
        /// </summary>
        private bool _bDio;
        private bool _bQs;
        private bool _bQsExt;
        private bool _bSht;
        private bool _bRst;
        /// <summary>
        /// Pairs such as _uFps/_uFpsW keep two separate values under one base name. Nothing here
        /// copies one into the other, so setting the W field never changes what the plain property
        /// returns.
        /// </summary>
        private ushort _uFps;
        private ushort _uFpsW;
        private ushort _uFpl;
        private ushort _uFplW;
        /// <summary>
        /// The twin _fPrfW is declared far below with a starting value of 1.0f. This field has no
        /// initializer, so it starts at 0.
        /// </summary>
        private float _fPrf;
        /// <summary>
        /// The twins _lPwmW and _lPwmPRW are declared further down and start at 10f, while this
        /// field and _lPwmPR start at 0.
        /// </summary>
        private float _lPwm;
        private float _lPwmPR;
        /// <summary>
        /// Idi readings form a family: a plain value, Max, Auto, and W twins of each. The twin
        /// _fIdiW is declared near the end and starts at 0F.
        /// </summary>
        private float _fIdi;
        private float _fIdiMax;
        private float _fIdiAuto;
        /// <summary>
        /// The LD_V voltage pair and its W twins follow the same pattern. _fAlarmTime between them
        /// has no twin.
        /// </summary>
        private float _fLD_VMax;
        private float _fLD_VSet;
        private float _fAlarmTime;
        private float _fIdiMaxW;
        private float _fIdiAutoW;
        private float _fLD_VMaxW;
        private float _fLD_VSetW;
        /// <summary>
        /// _fTstartup is paired with _fTstartupSetW, declared further down, rather than with a
        /// field named with just a W suffix.
        /// </summary>
        private float _fTstartup;
        /// <summary>
        /// Each temperature channel (Tev, Tla, Tld, Tqsw, Tqd, Tmot) stores a measured value, a set
        /// point where present, and Min/Max limits, each with its own W twin. Tev has no set point
        /// field.
        /// </summary>
        private float _fTev;
        private float _fTevMin;
        private float _fTevMinW;
        private float _fTevMax;
        private float _fTevMaxW;
        private float _fTla;
        private float _fTlaSet;
        private float _fTlaSetW;
        private float _fTlaMin;
        private float _fTlaMinW;
        private float _fTlaMax;
        private float _fTlaMaxW;
        private float _fTld;
        private float _fTldSet;
        private float _fTldSetW;
        private float _fTqsw;
        private float _fTqswSet;
        private float _fTqswSetW;
        private float _fTqd;
        private float _fTqdSet;
        private float _fTqdSetW;
        private float _fTmot;
        private float _fTmotSet;
        private float _fTmotSetW;
        /// <summary>
        /// The two flow readings, _fFlow and _fFlow2, share a single set-point pair,
        /// _fFlowSet/_fFlowSetW.
        /// </summary>
        private float _fFlow;
        private float _fFlow2;
        private float _fFlowSet;
        private float _fFlowSetW;
        private float _fTldMin;
        private float _fTldMinW;
        private float _fTldMax;
        private float _fTldMaxW;
        private float _fTmotMin;
        private float _fTmotMinW;
        private float _fTmotMax;
        private float _fTmotMaxW;
        private float _fTqdMin;
        private float _fTqdMinW;
        private float _fTqdMax;
        private float _fTqdMaxW;
        private float _fTqswMin;
        private float _fTqswMinW;
        private float _fTqswMax;
        private float _fTqswMaxW;
        /// <summary>
        /// Tk1 and Tk2 each have a value, a Set value and a SetW twin. They are independent of the
        /// Tla/Tld families above.
        /// </summary>
        private float _fTk1;
        private float _fTk2;
        private float _fTk1Set;
        private float _fTk1SetW;
        private float _fTk2Set;
        private float _fTk2SetW;
        /// <summary>
        /// Mode words are ushort and come in plain/W pairs. No meaning is attached to them here, so
        /// any value from 0 to 65535 is stored unchanged.
        /// </summary>
        private ushort _uGateMode;
        private ushort _uGateModeW;
        private ushort _uModuSel;
        private ushort _uModuSelW;
        /// <summary>
        /// _bMode is the only mode value held as a bool. The other mode fields are ushort.
        /// </summary>
        private bool _bMode;
        /// <summary>
        /// The motor readings are floats, while the pulse counts and column limits are ushort. None
        /// is derived from another inside this class.
        /// </summary>
        private float _fMotorReadCol;
        private float _fMotorRead;
        private ushort _uPul;
        private ushort _uPulCol;
        private ushort _uColumnsMax;
        /// <summary>
        /// _uMotorStaIndx and _bMotorStaValid sit beside _uMotorSta. The thirteen booleans
        /// _bMotorSta0 to _bMotorSta12 below are stored separately and are never computed from
        /// _uMotorSta here.
        /// </summary>
        private ushort _uMotorStaIndx;
        private Boolean _bMotorStaValid;
        private ushort _uMotorSta;
        private ushort _uMotorStaW;
        private ushort _uMotorTime;
        private ushort _uMotorTimeW;
        private ushort _uColumnsMaxW;
        /// <summary>
        /// _fServiceTime is a float. _uPwrW has no plain twin and is exposed only as PwrW.
        /// </summary>
        private float _fServiceTime;
        private ushort _uPwrW;
        /// <summary>
        /// Device, run, Q-driver, LD_V, QS_TYPE, LF_Enable and lock mode each have a plain/W ushort
        /// pair, with nothing linking one pair to another.
        /// </summary>
        private ushort _uDeviceMode;
        private ushort _uDeviceModeW;
        private ushort _uRunMode;
        private ushort _uRunModeW;
        private ushort _uQDriverMode;
        private ushort _uQDriverModeW;
        private ushort _uLD_VMode;
        private ushort _uLD_VModeW;
        private ushort _uQS_TYPE;
        private ushort _uQS_TYPEW;
        private ushort _uLF_Enable;
        private ushort _uLF_EnableW;
        private ushort _uLockMode;
        private ushort _uLockModeW;
        /// <summary>
        /// Alarm flags are stored one per field. Nothing in this class derives _nAlmCount or
        /// _nAlmFlow from them, and no alarm message is added when one changes.
        /// </summary>
        private Boolean _bXl1TempL;
        private Boolean _bXl1TempH;
        private Boolean _bXl2TempL;
        private Boolean _bXl2TempH;
        private Boolean _bLhTempL;
        private Boolean _bLhTempH;
        private Boolean _bEnmlTempL;
        private Boolean _bEnmlTempH;
        private Boolean _bLdTempL;
        private Boolean _bLdTempH;
        private Boolean _bFlow1L;
        private Boolean _bFlow1H;
        private Boolean _bFlow2L;
        private Boolean _bFlow2H;
        private Boolean _bInterLockOpenErr;
        private Boolean _bAlmTimer1;
        private Boolean _bAlmTimer2;
        private Boolean _bAlmTamper;
        private Boolean _bLD2TempH;
        private Boolean _bLD2TempL;
        /// <summary>
        /// _nAlmCount and _nAlmFlow are plain int counters, with no range enforced by their
        /// setters.
        /// </summary>
        private int _nAlmCount;
        private int _nAlmFlow;
        /// <summary>
        /// _bLaser_On and _bLaser_Off are separate fields, so both can be true or both false at
        /// once. The class does not keep them exclusive.
        /// </summary>
        private Boolean _bLaser_On;
        private Boolean _bLaser_Off;
        /// <summary>
        /// The thirteen motor status bits, numbered 0 to 12, each get their own notifying property
        /// below.
        /// </summary>
        private Boolean _bMotorSta0;
        private Boolean _bMotorSta1;
        private Boolean _bMotorSta2;
        private Boolean _bMotorSta3;
        private Boolean _bMotorSta4;
        private Boolean _bMotorSta5;
        private Boolean _bMotorSta6;
        private Boolean _bMotorSta7;
        private Boolean _bMotorSta8;
        private Boolean _bMotorSta9;
        private Boolean _bMotorSta10;
        private Boolean _bMotorSta11;
        private Boolean _bMotorSta12;
        /// <summary>
        /// The alarm list is public and also exposed through AlmMsgLst. Replacing the collection by
        /// assigning this field raises no PropertyChanged, while assigning through AlmMsgLst does.
        /// </summary>
        public AsyncObservableCollection<AlarmMessage> _almMsgLst = new AsyncObservableCollection<AlarmMessage>();
        
        // 通讯错误信息
        private string _strErrMsg;
        
        /// <summary>
        /// These three counters start at 0 and are plain public fields, so changing them raises no
        /// PropertyChanged. This class never reads them.
        /// </summary>
        public int ClearTimer1 = 0;//报警记录信号
        public int ClearTimer2 = 0;//报警记录信号
        public int ClearTamper = 0;//报警记录信号
        /// <summary>
        /// The alarm record texts start null and are exposed through Timer1Alarm, Timer2Alarm and
        /// TamperAlarm.
        /// </summary>
        private string _Timer1Alarm;//报警记录
        private string _Timer2Alarm;//报警记录
        private string _TamperAlarm;//报警记录

        
        
        /// <summary>
        /// The coefficients start at 0. Nothing in this class multiplies by them, so Id1SetValue
        /// and Id2SetValue are stored exactly as assigned rather than computed from the
        /// coefficients.
        /// </summary>
        private float _Id1Coeffi = 0;
        private float _Id2Coeffi = 0;
        private float _Id1SetValue;
        private float _Id2SetValue;
        /// <summary>
        /// The second-channel Id2 and Tld2 fields mirror the first-channel naming: measured value,
        /// Set, SetW, Min/MinW, Max/MaxW and Auto/AutoW, each in its own field.
        /// </summary>
        private float _Id2;
        private float _Id2W;
        private float _Tld2;
        private float _Tld2Set;
        private float _Tld2SetW;
        /// <summary>
        /// Power has a measured value, a set value and a SetW twin. Humidity follows the same
        /// triple, while _EnvHumidity has no set or W twin.
        /// </summary>
        private float _Power;
        private float _PowerSet;
        private float _PowerSetW;
        private float _fTstartupSetW;
        private float _Humidity;
        private float _HumiditySet;
        private float _HumiditySetW;
        private float _EnvHumidity;
        private float _Tld2Min;
        private float _Tld2MinW;
        private float _Tld2Max;
        private float _Tld2MaxW;
        private float _Id2Auto;
        private float _Id2AutoW;
        private float _Id2Max;
        private float _Id2MaxW;

        // 硬件固件版本
        public string FirmwareVersion
        {
            // Returns _strFirmwareVersion, which holds a built-in initial text (set near the end
            // of the class) until something assigns the property.
            get { return this._strFirmwareVersion; }
            set
            {
                // No property name is passed, so [CallerMemberName] supplies "FirmwareVersion".
                // Moving this call into a helper method would change the name carried by the
                // event.
                this.SetProperty(ref _strFirmwareVersion, value);
            }
        }
        // 软件版本
        public string SoftwareVersion
        {
            get { return this._strSoftwareVersion; }
            set
            {
                this.SetProperty(ref _strSoftwareVersion, value);
            }
        }
        // 产品型号
        public string ProductType
        {
            // ProductType and SerialNum likewise start from fixed initial texts in the field
            // initializers and keep them until a value is assigned.
            get { return this._strProductType; }
            set
            {
                this.SetProperty(ref _strProductType, value);
            }
        }
        // 设备序列号
        public string SerialNum
        {
            get { return this._strSerialNum; }
            set
            {
                this.SetProperty(ref _strSerialNum, value);
            }
        }

        public ushort CommStatus
        {
            // CommStatus starts at 0 and CommDelay at 300, both from initializers near the end of
            // the class.
            get { return this._uCommStatus; }
            set
            {
                this.SetProperty(ref _uCommStatus, value);
            }
        }

        public int CommDelay
        {
            get { return this._nCommDelay; }
            set
            {
                this.SetProperty(ref _nCommDelay, value);
            }
        }

        /// <summary>
        /// Dio, Qs, QsExt and Sht are separate from ParamDio, ParamQs, ParamExt and ParamSht
        /// further down. Writing one group leaves the other unchanged.
        /// </summary>
        public bool Dio
        {
            get { return this._bDio; }
            set
            {
                this.SetProperty(ref _bDio, value);
            }
        }

        public bool Qs
        {
            get { return this._bQs; }
            set
            {
                this.SetProperty(ref _bQs, value);
            }
        }

        public bool QsExt
        {
            get { return this._bQsExt; }
            set
            {
                this.SetProperty(ref _bQsExt, value);
            }
        }

        public bool Sht
        {
            get { return this._bSht; }
            set
            {
                this.SetProperty(ref _bSht, value);
            }
        }

        public bool Rst
        {
            get { return this._bRst; }
            set
            {
                this.SetProperty(ref _bRst, value);
            }
        }

        /// <summary>
        /// Fps and FpsW, and Fpl and FplW, are ushort twins. A value above 65535 cannot be stored,
        /// and conversion from a wider type must be done by whoever assigns them.
        /// </summary>
        public ushort Fps
        {
            get { return this._uFps; }
            set
            {
                this.SetProperty(ref _uFps, value);
            }
        }

        public ushort FpsW
        {
            get { return this._uFpsW; }
            set
            {
                this.SetProperty(ref _uFpsW, value);
            }
        }

        public ushort Fpl
        {
            get { return this._uFpl; }
            set
            {
                this.SetProperty(ref _uFpl, value);
            }
        }

        public ushort FplW
        {
            get { return this._uFplW; }
            set
            {
                this.SetProperty(ref _uFplW, value);
            }
        }

        public float Prf
        {
            // Prf starts at 0, while PrfW below starts at 1.0f, so the two differ before any
            // assignment.
            get { return this._fPrf; }
            set
            {
                this.SetProperty(ref _fPrf, value);
            }
        }

        public float PrfW
        {
            // Returns _fPrfW, initialized to 1.0f. Before any assignment it reports 1, while Prf
            // reports 0.
            get { return this._fPrfW; }
            set
            {
                this.SetProperty(ref _fPrfW, value);
            }
        }

        public float Pwm
        {
            // Pwm returns the field _lPwm, which is declared float like the rest of the PWM
            // values.
            get { return this._lPwm; }
            set
            {
                this.SetProperty(ref _lPwm, value);
            }
        }

        public float PwmW
        {
            // PwmW starts at 10 from its initializer, so a view bound to it shows 10 before the
            // device has been read.
            get { return this._lPwmW; }
            set
            {
                this.SetProperty(ref _lPwmW, value);
            }
        }

        public float PwmPR
        {
            // PwmPR starts at 0, while its twin PwmPRW starts at 10, following the same split as
            // Pwm and PwmW.
            get { return this._lPwmPR; }
            set
            {
                this.SetProperty(ref _lPwmPR, value);
            }
        }

        public float PwmPRW
        {
            get { return this._lPwmPRW; }
            set
            {
                this.SetProperty(ref _lPwmPRW, value);
            }
        }

        public float Idi
        {
            get { return this._fIdi; }
            set
            {
                this.SetProperty(ref _fIdi, value);
            }
        }

        public float IdiMax
        {
            // IdiMax, IdiAuto and their W twins are independent floats. No setter checks that Idi
            // stays within IdiMax.
            get { return this._fIdiMax; }
            set
            {
                this.SetProperty(ref _fIdiMax, value);
            }
        }

        public float IdiAuto
        {
            get { return this._fIdiAuto; }
            set
            {
                this.SetProperty(ref _fIdiAuto, value);
            }
        }

        public float LD_VMax
        {
            get { return this._fLD_VMax; }
            set
            {
                this.SetProperty(ref _fLD_VMax, value);
            }
        }

        public float LD_VSet
        {
            get { return this._fLD_VSet; }
            set
            {
                this.SetProperty(ref _fLD_VSet, value);
            }
        }

        public float AlarmTime
        {
            // AlarmTime has no W twin and, like every float here, accepts any value including
            // negatives and NaN.
            get { return this._fAlarmTime; }
            set
            {
                this.SetProperty(ref _fAlarmTime, value);
            }
        }

        public float IdiMaxW
        {
            get { return this._fIdiMaxW; }
            set
            {
                this.SetProperty(ref _fIdiMaxW, value);
            }
        }

        public float IdiAutoW
        {
            get { return this._fIdiAutoW; }
            set
            {
                this.SetProperty(ref _fIdiAutoW, value);
            }
        }

        public float LD_VMaxW
        {
            get { return this._fLD_VMaxW; }
            set
            {
                this.SetProperty(ref _fLD_VMaxW, value);
            }
        }

        public float LD_VSetW
        {
            get { return this._fLD_VSetW; }
            set
            {
                this.SetProperty(ref _fLD_VSetW, value);
            }
        }

        public float IdiW
        {
            // IdiW starts at 0F explicitly, which is the same as an uninitialized float field.
            get { return this._fIdiW; }
            set
            {
                this.SetProperty(ref _fIdiW, value);
            }
        }

        public float Tstartup
        {
            // Tstartup's twin for writing a value is TstartupSetW further down, not a property
            // named TstartupW.
            get { return this._fTstartup; }
            set
            {
                this.SetProperty(ref _fTstartup, value);
            }
        }

        public float Tev
        {
            // Tev readings have Min/Max limits with W twins but no set point. The setters do not
            // check that TevMin is at most TevMax.
            get { return this._fTev; }
            set
            {
                this.SetProperty(ref _fTev, value);
            }
        }

        public float TevMin
        {
            get { return this._fTevMin; }
            set
            {
                this.SetProperty(ref _fTevMin, value);
            }
        }

        public float TevMinW
        {
            get { return this._fTevMinW; }
            set
            {
                this.SetProperty(ref _fTevMinW, value);
            }
        }

        public float TevMax
        {
            get { return this._fTevMax; }
            set
            {
                this.SetProperty(ref _fTevMax, value);
            }
        }

        public float TevMaxW
        {
            get { return this._fTevMaxW; }
            set
            {
                this.SetProperty(ref _fTevMaxW, value);
            }
        }

        public float Tla
        {
            // The Tla family stores measured, set, min and max values separately. Nothing here
            // clamps TlaSet between TlaMin and TlaMax.
            get { return this._fTla; }
            set
            {
                this.SetProperty(ref _fTla, value);
            }
        }

        public float TlaSet
        {
            get { return this._fTlaSet; }
            set
            {
                this.SetProperty(ref _fTlaSet, value);
            }
        }

        public float TlaSetW
        {
            get { return this._fTlaSetW; }
            set
            {
                this.SetProperty(ref _fTlaSetW, value);
            }
        }

        public float TlaMin
        {
            get { return this._fTlaMin; }
            set
            {
                this.SetProperty(ref _fTlaMin, value);
            }
        }

        public float TlaMinW
        {
            get { return this._fTlaMinW; }
            set
            {
                this.SetProperty(ref _fTlaMinW, value);
            }
        }

        public float TlaMax
        {
            get { return this._fTlaMax; }
            set
            {
                this.SetProperty(ref _fTlaMax, value);
            }
        }

        public float TlaMaxW
        {
            get { return this._fTlaMaxW; }
            set
            {
                this.SetProperty(ref _fTlaMaxW, value);
            }
        }

        public float Tld
        {
            // Tld, Tmot, Tqd and Tqsw follow the same value/Set/SetW pattern, with their Min/Max
            // properties grouped further down.
            get { return this._fTld; }
            set
            {
                this.SetProperty(ref _fTld, value);
            }
        }

        public float TldSet
        {
            get { return this._fTldSet; }
            set
            {
                this.SetProperty(ref _fTldSet, value);
            }
        }

        public float TldSetW
        {
            get { return this._fTldSetW; }
            set
            {
                this.SetProperty(ref _fTldSetW, value);
            }
        }

        public float Tmot
        {
            get { return this._fTmot; }
            set
            {
                this.SetProperty(ref _fTmot, value);
            }
        }

        public float TmotSet
        {
            get { return this._fTmotSet; }
            set
            {
                this.SetProperty(ref _fTmotSet, value);
            }
        }

        public float TmotSetW
        {
            get { return this._fTmotSetW; }
            set
            {
                this.SetProperty(ref _fTmotSetW, value);
            }
        }

        public float Tqd
        {
            get { return this._fTqd; }
            set
            {
                this.SetProperty(ref _fTqd, value);
            }
        }

        public float TqdSet
        {
            get { return this._fTqdSet; }
            set
            {
                this.SetProperty(ref _fTqdSet, value);
            }
        }

        public float TqdSetW
        {
            get { return this._fTqdSetW; }
            set
            {
                this.SetProperty(ref _fTqdSetW, value);
            }
        }

        public float Tqsw
        {
            get { return this._fTqsw; }
            set
            {
                this.SetProperty(ref _fTqsw, value);
            }
        }

        public float TqswSet
        {
            get { return this._fTqswSet; }
            set
            {
                this.SetProperty(ref _fTqswSet, value);
            }
        }

        public float TqswSetW
        {
            get { return this._fTqswSetW; }
            set
            {
                this.SetProperty(ref _fTqswSetW, value);
            }
        }

        public float Flow
        {
            // Flow and Flow2 share one FlowSet/FlowSetW pair of set points.
            get { return this._fFlow; }
            set
            {
                this.SetProperty(ref _fFlow, value);
            }
        }

        public float Flow2
        {
            get { return this._fFlow2; }
            set
            {
                this.SetProperty(ref _fFlow2, value);
            }
        }

        public float FlowSet
        {
            get { return this._fFlowSet; }
            set
            {
                this.SetProperty(ref _fFlowSet, value);
            }
        }

        public float FlowSetW
        {
            get { return this._fFlowSetW; }
            set
            {
                this.SetProperty(ref _fFlowSetW, value);
            }
        }

        public float TldMin
        {
            // The limit properties for Tld, Tmot, Tqd and Tqsw each expose a plain limit and a W
            // twin, stored independently of the set points above.
            get { return this._fTldMin; }
            set
            {
                this.SetProperty(ref _fTldMin, value);
            }
        }

        public float TldMinW
        {
            get { return this._fTldMinW; }
            set
            {
                this.SetProperty(ref _fTldMinW, value);
            }
        }

        public float TldMax
        {
            get { return this._fTldMax; }
            set
            {
                this.SetProperty(ref _fTldMax, value);
            }
        }

        public float TldMaxW
        {
            get { return this._fTldMaxW; }
            set
            {
                this.SetProperty(ref _fTldMaxW, value);
            }
        }

        public float TmotMin
        {
            get { return this._fTmotMin; }
            set
            {
                this.SetProperty(ref _fTmotMin, value);
            }
        }

        public float TmotMinW
        {
            get { return this._fTmotMinW; }
            set
            {
                this.SetProperty(ref _fTmotMinW, value);
            }
        }

        public float TmotMax
        {
            get { return this._fTmotMax; }
            set
            {
                this.SetProperty(ref _fTmotMax, value);
            }
        }

        public float TmotMaxW
        {
            get { return this._fTmotMaxW; }
            set
            {
                this.SetProperty(ref _fTmotMaxW, value);
            }
        }

        public float TqdMin
        {
            get { return this._fTqdMin; }
            set
            {
                this.SetProperty(ref _fTqdMin, value);
            }
        }

        public float TqdMinW
        {
            get { return this._fTqdMinW; }
            set
            {
                this.SetProperty(ref _fTqdMinW, value);
            }
        }

        public float TqdMax
        {
            get { return this._fTqdMax; }
            set
            {
                this.SetProperty(ref _fTqdMax, value);
            }
        }

        public float TqdMaxW
        {
            get { return this._fTqdMaxW; }
            set
            {
                this.SetProperty(ref _fTqdMaxW, value);
            }
        }

        public float TqswMin
        {
            get { return this._fTqswMin; }
            set
            {
                this.SetProperty(ref _fTqswMin, value);
            }
        }

        public float TqswMinW
        {
            get { return this._fTqswMinW; }
            set
            {
                this.SetProperty(ref _fTqswMinW, value);
            }
        }

        public float TqswMax
        {
            get { return this._fTqswMax; }
            set
            {
                this.SetProperty(ref _fTqswMax, value);
            }
        }

        public float TqswMaxW
        {
            get { return this._fTqswMaxW; }
            set
            {
                this.SetProperty(ref _fTqswMaxW, value);
            }
        }

        public float Tk1
        {
            // Tk1 and Tk2 hold measured values, and Tk1Set/Tk2Set with their W twins hold set
            // values, with no link between them in this class.
            get { return this._fTk1; }
            set
            {
                this.SetProperty(ref _fTk1, value);
            }
        }

        public float Tk2
        {
            get { return this._fTk2; }
            set
            {
                this.SetProperty(ref _fTk2, value);
            }
        }

        public float Tk1Set
        {
            get { return this._fTk1Set; }
            set
            {
                this.SetProperty(ref _fTk1Set, value);
            }
        }

        public float Tk1SetW
        {
            get { return this._fTk1SetW; }
            set
            {
                this.SetProperty(ref _fTk1SetW, value);
            }
        }

        public float Tk2Set
        {
            get { return this._fTk2Set; }
            set
            {
                this.SetProperty(ref _fTk2Set, value);
            }
        }

        public float Tk2SetW
        {
            get { return this._fTk2SetW; }
            set
            {
                this.SetProperty(ref _fTk2SetW, value);
            }
        }

        public float MotorRead
        {
            // MotorRead exposes _fMotorRead, and MotorRead_col below exposes _fMotorReadCol. The
            // property and field names differ only in spelling and case.
            get { return this._fMotorRead; }
            set
            {
                this.SetProperty(ref _fMotorRead, value);
            }
        }

        public float MotorRead_col
        {
            get { return this._fMotorReadCol; }
            set
            {
                this.SetProperty(ref _fMotorReadCol, value);
            }
        }

        public ushort Pul
        {
            // Pul and PulCol are ushort counts, and ColumnsMax with ColumnsMaxW gives the limit.
            // No setter keeps PulCol within ColumnsMax.
            get { return this._uPul; }
            set
            {
                this.SetProperty(ref _uPul, value);
            }
        }

        public ushort PulCol
        {
            get { return this._uPulCol; }
            set
            {
                this.SetProperty(ref _uPulCol, value);
            }
        }

        public ushort ColumnsMax
        {
            get { return this._uColumnsMax; }
            set
            {
                this.SetProperty(ref _uColumnsMax, value);
            }
        }

        public ushort GateMode
        {
            // GateMode and ModuSel are ushort pairs, while Mode below is a single bool with no W
            // twin.
            get { return this._uGateMode; }
            set
            {
                this.SetProperty(ref _uGateMode, value);
            }
        }

        public ushort GateModeW
        {
            get { return this._uGateModeW; }
            set
            {
                this.SetProperty(ref _uGateModeW, value);
            }
        }

        public ushort ModuSel
        {
            get { return this._uModuSel; }
            set
            {
                this.SetProperty(ref _uModuSel, value);
            }
        }

        public ushort ModuSelW
        {
            get { return this._uModuSelW; }
            set
            {
                this.SetProperty(ref _uModuSelW, value);
            }
        }

        public bool Mode
        {
            get { return this._bMode; }
            set
            {
                this.SetProperty(ref _bMode, value);
            }
        }

        public ushort MotorTime
        {
            // MotorTime and MotorTimeW are ushort, so any time they hold is limited to 0 to 65535
            // in whatever unit the caller uses.
            get { return this._uMotorTime; }
            set
            {
                this.SetProperty(ref _uMotorTime, value);
            }
        }

        public ushort MotorTimeW
        {
            get { return this._uMotorTimeW; }
            set
            {
                this.SetProperty(ref _uMotorTimeW, value);
            }
        }

        public ushort ColumnsMaxW
        {
            get { return this._uColumnsMaxW; }
            set
            {
                this.SetProperty(ref _uColumnsMaxW, value);
            }
        }

        public ushort MotorStaIndx
        {
            // MotorStaIndx, MotorStaValid and MotorSta are stored separately. Setting the index
            // does not select or validate a MotorSta value here.
            get { return this._uMotorStaIndx; }
            set
            {
                this.SetProperty(ref _uMotorStaIndx, value);
            }
        }

        public bool MotorStaValid
        {
            get { return this._bMotorStaValid; }
            set
            {
                this.SetProperty(ref _bMotorStaValid, value);
            }
        }

        public ushort MotorSta
        {
            get { return this._uMotorSta; }
            set
            {
                this.SetProperty(ref _uMotorSta, value);
            }
        }

        public ushort MotorStaW
        {
            get { return this._uMotorStaW; }
            set
            {
                this.SetProperty(ref _uMotorStaW, value);
            }
        }

        public ushort LockMode
        {
            // LockMode and LockModeW are the last of the plain/W ushort pairs in this block.
            get { return this._uLockMode; }
            set
            {
                this.SetProperty(ref _uLockMode, value);
            }
        }

        public ushort LockModeW
        {
            get { return this._uLockModeW; }
            set
            {
                this.SetProperty(ref _uLockModeW, value);
            }
        }


        // 0- 超温1 
        public bool Xl1TempL
        {
            get { return this._bXl1TempL; }
            set
            {
                // The setter only stores the flag and notifies. No alarm message or count changes
                // when a temperature flag flips.
                this.SetProperty(ref _bXl1TempL, value);
                
            }
        }
        // 001 过温1   
        public bool Xl1TempH
        {
            get { return this._bXl1TempH; }
            set
            {
                this.SetProperty(ref _bXl1TempH, value);
                
            }
        }
        // 010 超温2
        public bool Xl2TempL
        {
            // Each temperature flag pair is independent, so the low and high flags of one channel
            // can both be true at once.
            get { return this._bXl2TempL; }
            set
            {
                this.SetProperty(ref _bXl2TempL, value);
            }
        }
        // 011 过温2
        public bool Xl2TempH
        {
            get { return this._bXl2TempH; }
            set
            {
                this.SetProperty(ref _bXl2TempH, value);
            }
        }
        // 100 腔盘超温
        public bool LhTempL
        {
            get { return this._bLhTempL; }
            set
            {
                this.SetProperty(ref _bLhTempL, value);
            }
        }
        // 101 腔盘过温
        public bool LhTempH
        {
            get { return this._bLhTempH; }
            set
            {
                this.SetProperty(ref _bLhTempH, value);
            }
        }
        // 110 环境超温
        public bool EnmlTempL
        {
            get { return this._bEnmlTempL; }
            set
            {
                this.SetProperty(ref _bEnmlTempL, value);
            }
        }
        // 111 环境过温
        public bool EnmlTempH
        {
            get { return this._bEnmlTempH; }
            set
            {
                this.SetProperty(ref _bEnmlTempH, value);
            }
        }

        // 000 L0 超温
        public bool LdTempL
        {
            // LD temperature flags, like the flow flags below, are plain booleans with a notifying
            // setter and nothing else.
            get { return this._bLdTempL; }
            set
            {
                this.SetProperty(ref _bLdTempL, value);
            }
        }
        // 001L1 过温
        public bool LdTempH
        {
            get { return this._bLdTempH; }
            set
            {
                this.SetProperty(ref _bLdTempH, value);
            }
        }

        // 010L2 1进水口流量低 
        public bool Flow1L
        {
            get { return this._bFlow1L; }
            set
            {
                this.SetProperty(ref _bFlow1L, value);
            }
        }
        // 011 L3 进水口流量高
        public bool Flow1H
        {
            get { return this._bFlow1H; }
            set
            {
                this.SetProperty(ref _bFlow1H, value);
            }
        }
        public bool Flow2L
        {
            // Flow2L and Flow2H have no comment of their own, but store their state the same way
            // as the first flow pair.
            get { return this._bFlow2L; }
            set
            {
                this.SetProperty(ref _bFlow2L, value);
            }
        }
        public bool Flow2H
        {
            get { return this._bFlow2H; }
            set
            {
                this.SetProperty(ref _bFlow2H, value);
            }
        }
        public bool InterLockOpenErr
        {
            // InterLockOpenErr is a single flag with no W twin and no matching alarm counter here.
            get { return this._bInterLockOpenErr; }
            set
            {
                this.SetProperty(ref _bInterLockOpenErr, value);
            }
        }
        public bool AlmTimer1
        {
            // AlmTimer1, AlmTimer2 and AlmTamper are bools, while Timer1Err, Timer2Err and
            // TamperErr further down are ushort values in separate fields.
            get { return _bAlmTimer1; }
            set
            {
                this.SetProperty(ref _bAlmTimer1, value);
            }
        }
        public bool AlmTimer2
        {
            get { return this._bAlmTimer2; }
            set
            {
                this.SetProperty(ref _bAlmTimer2, value);
            }
        }
        public bool AlmTamper
        {
            get { return this._bAlmTamper; }
            set
            {
                this.SetProperty(ref _bAlmTamper, value);
            }
        }
        public string Timer1Alarm
        {
            // The alarm record texts start null, so a bound view shows nothing until one is
            // assigned.
            get { return this._Timer1Alarm; }
            set
            {
                this.SetProperty(ref _Timer1Alarm, value);
            }
        }
        public string Timer2Alarm
        {
            get { return this._Timer2Alarm; }
            set
            {
                this.SetProperty(ref _Timer2Alarm, value);
            }
        }
        public string TamperAlarm
        {
            get { return this._TamperAlarm; }
            set
            {
                this.SetProperty(ref _TamperAlarm, value);
            }
        }
        public bool LD2TempH
        {
            // LD2TempH and LD2TempL are the second-LD counterparts of LdTempH and LdTempL, in
            // their own fields.
            get { return this._bLD2TempH; }
            set
            {
                this.SetProperty(ref _bLD2TempH, value);
            }
        }
        public bool LD2TempL
        {
            get { return this._bLD2TempL; }
            set
            {
                this.SetProperty(ref _bLD2TempL, value);
            }
        }
        public int AlmCount
        {
            // AlmCount and AlmFlow are plain ints. Their setters enforce no range, and this class
            // keeps no relation between them and the flags above.
            get { return this._nAlmCount; }
            set
            {
                this.SetProperty(ref _nAlmCount, value);
            }
        }
        public int AlmFlow
        {
            get { return this._nAlmFlow; }
            set
            {
                this.SetProperty(ref _nAlmFlow, value);
            }
        }
        // 空间光电极触发开关状态
        public bool Laser_On
        {
            // Laser_On and Laser_Off are set independently, so both can report true together if
            // both are assigned true.
            get { return _bLaser_On; }
            set
            {
                this.SetProperty(ref _bLaser_On, value);
            }
        }
        // 1： ON， 0：OFF
        public bool Laser_Off
        {
            get { return _bLaser_Off; }
            set
            {
                this.SetProperty(ref _bLaser_Off, value);
            }
        }

        // 车窗限位状态
        public bool MotorSta0
        {
            // Each of the thirteen motor status bits notifies on its own. Setting all of them
            // raises one event per bit that actually changes: if only bits 2 and 5 flip, two
            // events are raised.
            get { return this._bMotorSta0; }
            set
            {
                this.SetProperty(ref _bMotorSta0, value);
            }
        }
        public bool MotorSta1
        {
            get { return this._bMotorSta1; }
            set
            {
                this.SetProperty(ref _bMotorSta1, value);
            }
        }
        public bool MotorSta2
        {
            get { return this._bMotorSta2; }
            set
            {
                this.SetProperty(ref _bMotorSta2, value);
            }
        }
        public bool MotorSta3
        {
            get { return this._bMotorSta3; }
            set
            {
                this.SetProperty(ref _bMotorSta3, value);
            }
        }
        public bool MotorSta4
        {
            get { return this._bMotorSta4; }
            set
            {
                this.SetProperty(ref _bMotorSta4, value);
            }
        }
        public bool MotorSta5
        {
            get { return this._bMotorSta5; }
            set
            {
                this.SetProperty(ref _bMotorSta5, value);
            }
        }
        public bool MotorSta6
        {
            get { return this._bMotorSta6; }
            set
            {
                this.SetProperty(ref _bMotorSta6, value);
            }
        }
        public bool MotorSta7
        {
            get { return this._bMotorSta7; }
            set
            {
                this.SetProperty(ref _bMotorSta7, value);
            }
        }
        public bool MotorSta8
        {
            get { return this._bMotorSta8; }
            set
            {
                this.SetProperty(ref _bMotorSta8, value);
            }
        }
        public bool MotorSta9
        {
            get { return this._bMotorSta9; }
            set
            {
                this.SetProperty(ref _bMotorSta9, value);
            }
        }
        public bool MotorSta10
        {
            get { return this._bMotorSta10; }
            set
            {
                this.SetProperty(ref _bMotorSta10, value);
            }
        }
        public bool MotorSta11
        {
            get { return this._bMotorSta11; }
            set
            {
                this.SetProperty(ref _bMotorSta11, value);
            }
        }
        public bool MotorSta12
        {
            get { return this._bMotorSta12; }
            set
            {
                this.SetProperty(ref _bMotorSta12, value);
            }
        }
        public ushort SysSte
        {
            // SysSte starts at 4 from the _uSysSte initializer rather than 0.
            get { return this._uSysSte; }
            set
            {
                this.SetProperty(ref _uSysSte, value);
            }
        }

        // ==========================[EEPROM参数]===============================
        public bool ParamDio
        {
            // The EEPROM flag getters read fields that start as ParamDio true, ParamQs true,
            // ParamExt false and ParamSht true.
            get { return _bParamDio; }
            set
            {
                this.SetProperty(ref _bParamDio, value);
            }
        }
        public bool ParamQs
        {
            get { return _bParamQs; }
            set
            {
                this.SetProperty(ref _bParamQs, value);
            }
        }
        public bool ParamExt
        {
            get { return _bParamExt; }
            set
            {
                this.SetProperty(ref _bParamExt, value);
            }
        }
        public bool ParamSht
        {
            get { return _bParamSht; }
            set
            {
                this.SetProperty(ref _bParamSht, value);
            }
        }

        public float ParamIdi
        {
            // The EEPROM floats start at fixed values: ParamIdi 5, ParamIp 4, ParamIacc 0.2,
            // ParamIdec 0.5, ParamTidi 6, ParamTip 6, ParamTacc 1 and ParamTdec 1.
            get { return _fParamIdi; }
            set
            {
                this.SetProperty(ref _fParamIdi, value);
            }
        }

        public float ParamIp
        {
            get { return _fParamIp; }
            set
            {
                this.SetProperty(ref _fParamIp, value);
            }
        }

        public float ParamIacc
        {
            get { return _fParamIacc; }
            set
            {
                this.SetProperty(ref _fParamIacc, value);
            }
        }

        public float ParamIdec
        {
            get { return _fParamIdec; }
            set
            {
                this.SetProperty(ref _fParamIdec, value);
            }
        }

        public float ParamTidi
        {
            get { return _fParamTidi; }
            set
            {
                this.SetProperty(ref _fParamTidi, value);
            }
        }

        public float ParamTip
        {
            get { return _fParamTip; }
            set
            {
                this.SetProperty(ref _fParamTip, value);
            }
        }

        public float ParamTacc
        {
            get { return _fParamTacc; }
            set
            {
                this.SetProperty(ref _fParamTacc, value);
            }
        }

        public float ParamTdec
        {
            get { return _fParamTdec; }
            set
            {
                this.SetProperty(ref _fParamTdec, value);
            }
        }

       
        
        public ushort DeviceMode
        {
            // DeviceMode, RunMode, QDriverMode, QS_TYPE, LD_VMode and LF_Enable each pair a plain
            // ushort with a W twin. The plain value only changes when assigned directly.
            get { return this._uDeviceMode; }
            set
            {
                this.SetProperty(ref _uDeviceMode, value);
            }
        }
        public ushort DeviceModeW
        {
            get { return this._uDeviceModeW; }
            set
            {
                this.SetProperty(ref _uDeviceModeW, value);
            }
        }
        
        public ushort RunMode
        {
            get { return this._uRunMode; }
            set
            {
                this.SetProperty(ref _uRunMode, value);
            }
        }
        public ushort RunModeW
        {
            get { return this._uRunModeW; }
            set
            {
                this.SetProperty(ref _uRunModeW, value);
            }
        }

        public ushort QDriverMode
        {
            get { return this._uQDriverMode; }
            set
            {
                this.SetProperty(ref _uQDriverMode, value);
            }
        }
        public ushort QDriverModeW
        {
            get { return this._uQDriverModeW; }
            set
            {
                this.SetProperty(ref _uQDriverModeW, value);
            }
        }
        public ushort QS_TYPE
        {
            get { return this._uQS_TYPE; }
            set
            {
                this.SetProperty(ref _uQS_TYPE, value);
            }
        }
        public ushort QS_TYPEW
        {
            get { return this._uQS_TYPEW; }
            set
            {
                this.SetProperty(ref _uQS_TYPEW, value);
            }
        }



        public ushort LD_VMode
        {
            get { return this._uLD_VMode; }
            set
            {
                this.SetProperty(ref _uLD_VMode, value);
            }
        }
        public ushort LD_VModeW
        {
            get { return this._uLD_VModeW; }
            set
            {
                this.SetProperty(ref _uLD_VModeW, value);
            }
        }
        public ushort LF_Enable
        {
            get { return this._uLF_Enable; }
            set
            {
                this.SetProperty(ref _uLF_Enable, value);
            }
        }
        public ushort LF_EnableW
        {
            get { return this._uLF_EnableW; }
            set
            {
                this.SetProperty(ref _uLF_EnableW, value);
            }
        }

        /// <summary>
        /// SetPwr is a plain public int starting at 0, so changing it raises no PropertyChanged.
        /// </summary>
        public int SetPwr=0;
        public ushort PwrW
        {
            // PwrW has no plain twin in this class.
            get { return this._uPwrW; }
            set
            {
                this.SetProperty(ref _uPwrW, value);
            }
        }

        public float ServiceTime
        {
            // ServiceTime is a float with a notifying setter and no twin.
            get { return this._fServiceTime; }
            set
            {
                this.SetProperty(ref _fServiceTime, value);
            }
        }

        // 自检错误        
        public string Timer1V
        {
            // Timer1V to TamperV start as "Visible" and the three AlV strings start as "Hidden".
            // The text is passed on as is, so it must name a Visibility member for a WPF binding
            // to convert it.
            get { return this._Timer1V; }
            set
            {
                this.SetProperty(ref _Timer1V, value);
            }
        }

        public string Timer2V
        {
            get { return this._Timer2V; }
            set
            {
                this.SetProperty(ref _Timer2V, value);
            }
        }

        public string Timer3V
        {
            get { return this._Timer3V; }
            set
            {
                this.SetProperty(ref _Timer3V, value);
            }
        }
        public string TamperV
        {
            get { return this._TamperV; }
            set
            {
                this.SetProperty(ref _TamperV, value);
            }
        }

        public string Timer1AlV
        {
            get { return this._Timer1AlV; }
            set
            {
                this.SetProperty(ref _Timer1AlV, value);
            }
        }

        public string Timer2AlV
        {
            get { return this._Timer2AlV; }
            set
            {
                this.SetProperty(ref _Timer2AlV, value);
            }
        }
        public string TamperAlV
        {
            get { return this._TamperAlV; }
            set
            {
                this.SetProperty(ref _TamperAlV, value);
            }
        }
        public DateTime DtStartup
        {
            // The backing field _dtStartup is public. Writing that field directly bypasses
            // PropertyChanged, and it starts at default(DateTime), which equals DateTime.MinValue.
            get { return this._dtStartup; }
            set
            {
                this.SetProperty(ref _dtStartup, value);
            }
        }
        public ushort Timer1Err
        {
            // Timer1Err, Timer2Err and TamperErr are ushort values starting at 0, not booleans, so
            // any value from 0 to 65535 can be stored.
            get { return this._bTimer1Err; }
            set
            {
                this.SetProperty(ref _bTimer1Err, value);
            }
        }
        public ushort Timer2Err
        {
            get { return this._bTimer2Err; }
            set
            {
                this.SetProperty(ref _bTimer2Err, value);
            }
        }
        public ushort TamperErr
        {
            get { return this._bTamperErr; }
            set
            {
                this.SetProperty(ref _bTamperErr, value);
            }
        }
        public ushort EquipType
        {
            // EquipType starts at 0 and EquipTypeRec at the text "Debug". Nothing here keeps the
            // number and the text in step.
            get { return this._uEquipType; }
            set
            {
                this.SetProperty(ref _uEquipType, value);
            }
        }
        public string EquipTypeRec
        {
            get { return this._sEquipTypeRec; }
            set
            {
                this.SetProperty(ref _sEquipTypeRec, value);
            }
        }
        public string ImagePath
        {
            // ImagePath starts as a relative image path and changes only when assigned.
            get { return this._sImagePath; }
            set
            {
                this.SetProperty(ref _sImagePath, value);
            }
        }
        public ushort AgingVisParam
        {
            // AgingVisParam, PWMShowParam, PulseNumberVisParam and StartupTempSetParam start at 0.
            // None of them changes AgingVis or another visibility string inside this class.
            get { return this._uAgingVisParam; }
            set
            {
                this.SetProperty(ref _uAgingVisParam, value);
            }
        }
        public ushort PWMShowParam
        {
            get { return this._uPWMShowParam; }
            set
            {
                this.SetProperty(ref _uPWMShowParam, value);
            }
        }
        public ushort PulseNumberVisParam
        {
            get { return this._uPulseNumberVisParam; }
            set
            {
                this.SetProperty(ref _uPulseNumberVisParam, value);
            }
        }
        public ushort StartupTempSetParam
        {
            get { return this._uStartupTempSetParam; }
            set
            {
                this.SetProperty(ref _uStartupTempSetParam, value);
            }
        }
        public string AgingVis
        {
            get { return this._sAgingVis; }
            set
            {
                this.SetProperty(ref _sAgingVis, value);
            }
        }
        public float Id2Coeffi
        {
            // Changing a coefficient here does not recompute Id1SetValue or Id2SetValue. Each is
            // an independent stored float.
            get { return this._Id2Coeffi; }
            set
            {
                this.SetProperty(ref _Id2Coeffi, value);
            }
        }
        public float Id1Coeffi
        {
            get { return this._Id1Coeffi; }
            set
            {
                this.SetProperty(ref _Id1Coeffi, value); 
            }
        }
        public float Id2SetValue
        {
            get { return this._Id2SetValue; }
            set
            {
                this.SetProperty(ref _Id2SetValue, value);
            }
        }

        public float Id1SetValue
        {
            get { return this._Id1SetValue; }
            set
            {
                this.SetProperty(ref _Id1SetValue, value);
            }
        }

        public string StrOptiPause
        {
            // StrOptiPause starts as "START", and nothing in this class toggles it.
            get { return this._strOptiPause; }
            set
            {
                this.SetProperty(ref _strOptiPause, value);
            }
        }
        public float Id2
        {
            // Id2, Tld2 and their Set/W values form the second-channel mirror of Idi and Tld, each
            // in its own field.
            get { return this._Id2; }
            set
            {
                this.SetProperty(ref _Id2, value);
            }
        }
        public float Id2W
        {
            get { return this._Id2W; }
            set
            {
                this.SetProperty(ref _Id2W, value);
            }
        }
        public float Tld2
        {
            get { return this._Tld2; }
            set
            {
                this.SetProperty(ref _Tld2, value);
            }
        }
        public float Tld2Set
        {
            get { return this._Tld2Set; }
            set
            {
                this.SetProperty(ref _Tld2Set, value);
            }
        }
        public float Tld2SetW
        {
            get { return this._Tld2SetW; }
            set
            {
                this.SetProperty(ref _Tld2SetW, value);
            }
        }
        public float Power
        {
            // Power, PowerSet and PowerSetW are stored independently, with no check that Power
            // stays near PowerSet.
            get { return this._Power; }
            set
            {
                this.SetProperty(ref _Power, value);
            }
        }
        public float PowerSet
        {
            get { return this._PowerSet; }
            set
            {
                this.SetProperty(ref _PowerSet, value);
            }
        }
        public float PowerSetW
        {
            get { return this._PowerSetW; }
            set
            {
                this.SetProperty(ref _PowerSetW, value);
            }
        }
        public float TstartupSetW
        {
            // TstartupSetW is the twin of Tstartup, even though its name differs in pattern from
            // the other W twins.
            get { return this._fTstartupSetW; }
            set
            {
                this.SetProperty(ref _fTstartupSetW, value);
            }
        }
        public float Humidity
        {
            // Humidity values follow the measured/Set/SetW triple, and EnvHumidity has no set or W
            // twin.
            get { return this._Humidity; }
            set
            {
                this.SetProperty(ref _Humidity, value);
            }
        }
        public float HumiditySet
        {
            get { return this._HumiditySet; }
            set
            {
                this.SetProperty(ref _HumiditySet, value);
            }
        }
        public float HumiditySetW
        {
            get { return this._HumiditySetW; }
            set
            {
                this.SetProperty(ref _HumiditySetW, value);
            }
        }
        public float EnvHumidity
        {
            get { return this._EnvHumidity; }
            set
            {
                this.SetProperty(ref _EnvHumidity, value);
            }
        }

        public float Tld2Min
        {
            // The Tld2 limits and Id2 Auto/Max values each have their own W twin, and no setter
            // clamps one against another.
            get { return this._Tld2Min; }
            set
            {
                this.SetProperty(ref _Tld2Min, value);
            }
        }
        public float Tld2MinW
        {
            get { return this._Tld2MinW; }
            set
            {
                this.SetProperty(ref _Tld2MinW, value);
            }
        }
        public float Tld2Max
        {
            get { return this._Tld2Max; }
            set
            {
                this.SetProperty(ref _Tld2Max, value);
            }
        }
        public float Tld2MaxW
        {
            get { return this._Tld2MaxW; }
            set
            {
                this.SetProperty(ref _Tld2MaxW, value);
            }
        }
        public float Id2Auto
        {
            get { return this._Id2Auto; }
            set
            {
                this.SetProperty(ref _Id2Auto, value);
            }
        }
        public float Id2AutoW
        {
            get { return this._Id2AutoW; }
            set
            {
                this.SetProperty(ref _Id2AutoW, value);            }
        }
        public float Id2Max
        {
            get { return this._Id2Max; }
            set
            {
                this.SetProperty(ref _Id2Max, value);
            }
        }
        public float Id2MaxW
        {
            get { return this._Id2MaxW; }
            set
            {
                this.SetProperty(ref _Id2MaxW, value);
            }
        }
        
        /// <summary>
        /// These second-channel visibility strings start null until assigned. A null value is
        /// passed to a binding unchanged.
        /// </summary>
        private string _SPI2SetVis;
        private string _SPLD2TempVis;
        private string _SPENVTempVis;
        private string _SPLD2TempRangeVis;
        private string _SPI2RangeVis;

        public string SPI2SetVis
        {
            get { return this._SPI2SetVis; }
            set
            {
                this.SetProperty(ref _SPI2SetVis, value);
            }
        }
        public string SPLD2TempVis
        {
            get { return this._SPLD2TempVis; }
            set
            {
                this.SetProperty(ref _SPLD2TempVis, value);
            }
        }
        public string SPENVTempVis
        {
            get { return this._SPENVTempVis; }
            set
            {
                this.SetProperty(ref _SPENVTempVis, value);
            }
        }
        public string SPLD2TempRangeVis
        {
            get { return this._SPLD2TempRangeVis; }
            set
            {
                this.SetProperty(ref _SPLD2TempRangeVis, value);
            }
        }
        public string SPI2RangeVis
        {
            get { return this._SPI2RangeVis; }
            set
            {
                this.SetProperty(ref _SPI2RangeVis, value);
            }
        }
        /// <summary>
        /// ErrorMemory is an int with its field declared right above it. The SetReadErrorMemory
        /// flag below does not touch it here.
        /// </summary>
        private int _ErrorMemory;
        public int ErrorMemory
        {
            get { return this._ErrorMemory; }
            set
            {
                this.SetProperty(ref _ErrorMemory, value);
            }
        }
        /// <summary>
        /// EPulseMode and EPulseModeW are a ushort pair that both start at 0.
        /// </summary>
        private ushort _EPulseModeW;
        private ushort _EPulseMode;
        public ushort EPulseModeW
        {
            get { return this._EPulseModeW; }
            set
            {
                this.SetProperty(ref _EPulseModeW, value);
            }
        }
        public ushort EPulseMode
        {
            get { return this._EPulseMode; }
            set
            {
                this.SetProperty(ref _EPulseMode, value);
            }
        }
        /// <summary>
        /// These public bool fields are plain fields with no notification. Within this class none
        /// is ever read or reset, so setting one only records a value in memory.
        /// </summary>
        public bool test = false;
        public bool SetPwmPowerRatio = false;
        public bool SetReadErrorMemory = false;
        public bool SetEPulseMode = false;
        public bool SetReset = false;
        public bool SetPowerW = false;
        public bool SetTstrarupW = false;
        public bool SetHumidityW = false;
        public bool SetTld2MinW = false;
        public bool SetTld2MaxW = false;
        public bool SetId2MaxW = false;
        public bool SetId2AutoW = false;
        
        public bool SetId2W = false;
        public bool SetTld2W = false;
        public bool SetPauseThread = false;
        
        /// <summary>
        /// _QSGAMode is ushort, while _LFREQ and _PWMMode are floats. Their twins are named with SW
        /// or W, and each is stored independently.
        /// </summary>
        private ushort _QSGAMode;
        private float _LFREQ;
        private float _PWMMode;
        

        /// <summary>
        /// _bPowerS is a bool while _bPowerBT is a ushort, despite the shared prefix.
        /// </summary>
        private bool _bPowerS;
        private ushort _bPowerBT;
        private string _PulseNumberSPVis;
        private string _StartupTempSet;
        /// <summary>
        /// _StrbtnConnect holds a ComSta value and starts at that enum's default.
        /// </summary>
        private ComSta _StrbtnConnect;
        private ushort _QSGAModeSW;
        private float _PWMModeSW;
        private float _LFREQW;
        /// <summary>
        /// _RtcTime starts at default(DateTime) and is exposed through RtcTime.
        /// </summary>
        private DateTime _RtcTime;
        private ushort _LumR;
        private ushort _LumRW;
        private float _fIIndicI1;
        private float _fIIndicI1W;
        private float _fIIndicI2;
        private float _fIIndicI2W;
        private ushort _ExtModeW;
        private ushort _ExtMode;
        private ushort _IndicMode;
        private ushort _IndicModeW;

        private string _upgtypeR;
        private string _path;
        private string _filename;
        /// <summary>
        /// The byte array is compared by reference in SetProperty. Changing bytes inside the same
        /// array raises no event; only assigning a different array does.
        /// </summary>
        private byte[] _FileNameToByte;
        /// <summary>
        /// _BurnStep starts at 0. The burning strings _ReadSFVer, _BurnEnable and _BurnState start
        /// null.
        /// </summary>
        private int _BurnStep;
        private string _ReadSFVer;
        private string _BurnEnable;
        private string _BurnState;
        /// <summary>
        /// Foreground values are colour names kept as text, both starting as "Black".
        /// </summary>
        private string _AppNameForeground="Black";
        private string _EquipTypeForeground="Black";
        /// <summary>
        /// _PowerRatioVis starts "Hidden", while _PwmPREN and both micro-move enables start true,
        /// so those controls begin enabled.
        /// </summary>
        private string _PowerRatioVis = "Hidden";
        private bool _PwmPREN = true;
        private bool _EnMicroMoveSetP = true;
        private bool _EnMicroMoveSetN = true;
        public bool SetLumRW = false;

        public bool SetExtMode = false;
        public bool SetIndicMode = false;
        /// <summary>
        /// _upgtype starts at 1, so UpgType reports 1 before any assignment while most ushort
        /// values here start at 0.
        /// </summary>
        private ushort _upgtype =1;

        public bool SetUpgType = false;
        public bool SetBurnning = false;
        public bool SetBurnStart = false;
        /// <summary>
        /// The average, maximum and minimum are kept as strings starting at "0". Whoever assigns
        /// them decides the formatting.
        /// </summary>
        private string _fAverValueS= "0";
        private string _fMaxValueS = "0";
        private string _fMinValueS = "0";

        public string PulseNumberSPVis
        {
            // PulseNumberSPVis and StartupTempSet start null, since their fields have no
            // initializer.
            get { return this._PulseNumberSPVis; }
            set
            {
                this.SetProperty(ref _PulseNumberSPVis, value);
            }
        }
        public string StartupTempSet
        {
            get { return this._StartupTempSet; }
            set
            {
                this.SetProperty(ref _StartupTempSet, value);
            }
        }

        public bool PwmPREN
        {
            // PwmPREN and the two micro-move enables are bools that start true.
            get { return this._PwmPREN; }
            set
            {
                this.SetProperty(ref _PwmPREN, value);
            }
        }
        public bool EnMicroMoveSetP
        {
            get { return this._EnMicroMoveSetP; }
            set
            {
                this.SetProperty(ref _EnMicroMoveSetP, value);
            }
        }
        public bool EnMicroMoveSetN
        {
            get { return this._EnMicroMoveSetN; }
            set
            {
                this.SetProperty(ref _EnMicroMoveSetN, value);
            }
        }
         
        public string PowerRatioVis
        {
            // PowerRatioVis starts as "Hidden". No other property here changes it.
            get { return this._PowerRatioVis; }
            set
            {
                this.SetProperty(ref _PowerRatioVis, value);
            }
        }
        public string AppNameForeground
        {
            // AppNameForeground and EquipTypeForeground pass their colour text straight to
            // SetProperty without checking it.
            get { return this._AppNameForeground; }
            set
            {
                this.SetProperty(ref _AppNameForeground, value);
            }
        }
        public string EquipTypeForeground
        {
            get { return this._EquipTypeForeground; }
            set { 
                    this.SetProperty(ref _EquipTypeForeground, value);
                }
        }
        public bool PowerS
        {
            // PowerS and PowerBT are separate: one bool and one ushort.
            get { return _bPowerS; }
            set
            {
                this.SetProperty(ref _bPowerS, value);
            }
        }
        public ushort PowerBT
        {
            get { return _bPowerBT; }
            set
            {
                this.SetProperty(ref _bPowerBT, value);
            }
        }
        public ComSta StrbtnConnect
        {
            // StrbtnConnect carries a ComSta value rather than text, despite the Str prefix.
            get { return this._StrbtnConnect; }
            set
            {
                this.SetProperty(ref _StrbtnConnect, value);
            }
        }
        public string StrbtnPBG
        {
            // StrbtnPBG starts as "#337ab7", a colour written as #RRGGBB text.
            get { return this._StrbtnPBG; }
            set
            {
                this.SetProperty(ref _StrbtnPBG, value);
            }
        }
        public string StrPWMus
        {
            // StrPWMus starts as "PWM(%)" and changes only when assigned.
            get { return this._StrPWMus; }
            set
            {
                this.SetProperty(ref _StrPWMus, value);
            }
        }
        /// <summary>
        /// More pending-request flags with no notification: the IndicI1/IndicI2, LFREQ, PWMMode and
        /// QSGAMode requests.
        /// </summary>
        public bool SetIndicI1W = false;
        public bool SetIndicI2W = false;

        public bool SetLFREQ = false;
        public bool SetPWMMode = false;
       
        public bool SetQSGAMode = false;

        public ushort QSGAMode
        {
            // QSGAMode pairs with QSGAModeSW, and PWMMode with PWMModeSW, while LFREQ pairs with
            // LFREQW.
            get { return this._QSGAMode; }
            set
            {
                this.SetProperty(ref _QSGAMode, value);
            }
        }
        public float LFREQ
        {
            get { return this._LFREQ; }
            set
            {
                this.SetProperty(ref _LFREQ, value);
            }
        }
        public float PWMMode
        {
            get { return this._PWMMode; }
            set
            {
                this.SetProperty(ref _PWMMode, value);
            }
        }
        public ushort QSGAModeSW
        {
            get { return this._QSGAModeSW; }
            set
            {
                this.SetProperty(ref _QSGAModeSW, value);
            }
        }
        public float PWMModeSW
        {
            get { return this._PWMModeSW; }
            set
            {
                this.SetProperty(ref _PWMModeSW, value);
            }
        }
        public float LFREQW
        {
            get { return this._LFREQW; }
            set
            {
                this.SetProperty(ref _LFREQW, value);
            }
        }


        public DateTime RtcTime
        {
            // RtcTime starts at default(DateTime) and notifies only when a different DateTime is
            // assigned.
            get { return this._RtcTime; }
            set
            {
                this.SetProperty(ref _RtcTime, value);
            }
        }

        public ushort LumR
        {
            // LumR and LumRW are a ushort pair, matched by the SetLumRW flag above.
            get { return this._LumR; }
            set
            {
                this.SetProperty(ref _LumR, value);
            }
        }
        public ushort LumRW
        {
            get { return this._LumRW; }
            set
            {
                this.SetProperty(ref _LumRW, value);
            }
        }
        public float IIndicI1
        {
            // IIndicI1 and IIndicI2 each have a W twin that starts at 0.
            get { return this._fIIndicI1; }
            set
            {
                this.SetProperty(ref _fIIndicI1, value);
            }
        }
        public float IIndicI1W
        {
            get { return this._fIIndicI1W; }
            set
            {
                this.SetProperty(ref _fIIndicI1W, value);
            }
        }
        public float IIndicI2
        {
            get { return this._fIIndicI2; }
            set
            {
                this.SetProperty(ref _fIIndicI2, value);
            }
        }
        public float IIndicI2W
        {
            get { return this._fIIndicI2W; }
            set
            {
                this.SetProperty(ref _fIIndicI2W, value);
            }
        }


        public ushort ExtModeW
        {
            // ExtMode and IndicMode each have a W twin, with SetExtMode and SetIndicMode flags
            // declared above.
            get { return this._ExtModeW; }
            set
            {
                this.SetProperty(ref _ExtModeW, value);
            }
        }
        public ushort ExtMode
        {
            get { return this._ExtMode; }
            set
            {
                this.SetProperty(ref _ExtMode, value);
            }
        }
        public ushort IndicMode
        {
            get { return this._IndicMode; }
            set
            {
                this.SetProperty(ref _IndicMode, value);
            }
        }
        public ushort IndicModeW
        {
            get { return this._IndicModeW; }
            set
            {
                this.SetProperty(ref _IndicModeW, value);
            }
        }

        public ushort UpgType
        {
            // UpgType starts at 1 from _upgtype. UpgTypeR is a separate string field that starts
            // null.
            get { return this._upgtype; }
            set
            {
                this.SetProperty(ref _upgtype, value);
            }
        }
        
        public string UpgTypeR
        {
            get { return this._upgtypeR; }
            set
            {
                this.SetProperty(ref _upgtypeR, value);
            }
        }
        public string path
        {
            // The property is named in lower case, so the PropertyChanged event carries "path" and
            // a binding must use that exact spelling.
            get { return this._path; }
            set
            {
                this.SetProperty(ref _path, value);
            }
        }
        public string Filename
        {
            // Filename and FileNameToByte are stored separately. Assigning Filename does not fill
            // the byte array.
            get { return this._filename; }
            set
            {
                this.SetProperty(ref _filename, value);
            }
        }

        public byte[] FileNameToByte
        {
            // Because SetProperty compares arrays by reference, assign a new array after changing
            // contents, or no event is raised.
            get { return this._FileNameToByte; }
            set
            {
                this.SetProperty(ref _FileNameToByte, value);
            }
        }
        public int BurnStep
        {
            // BurnStep is a plain int with no range check.
            get { return this._BurnStep; }
            set
            {
                this.SetProperty(ref _BurnStep, value);
            }
        }
        public string ReadSFVer
        {
            // ReadSFVer, BurnEnable and BurnState are text values that start null.
            get { return this._ReadSFVer; }
            set
            {
                this.SetProperty(ref _ReadSFVer, value);
            }
        }
        public string BurnEnable
        {
            get { return this._BurnEnable; }
            set
            {
                this.SetProperty(ref _BurnEnable, value);
            }
        }
        public string BurnState
        {
            get { return this._BurnState; }
            set
            {
                this.SetProperty(ref _BurnState, value);
            }
        }
        public string fAverValueS
        {
            // fAverValueS, fMaxValueS and fMinValueS hold text and start as "0".
            get { return this._fAverValueS; }
            set
            {
                this.SetProperty(ref _fAverValueS, value);
            }
        }
        public string fMaxValueS
        {
            get { return this._fMaxValueS; }
            set
            {
                this.SetProperty(ref _fMaxValueS, value);
            }
        }
        public string fMinValueS
        {
            get { return this._fMinValueS; }
            set
            {
                this.SetProperty(ref _fMinValueS, value);
            }
        }
        public string SPI2InfoVis
        {
            // SPI2InfoVis and SPInfoVis start as "Visible", while SPI2InfoCol starts at 2 and
            // SPInfoCol at 4.
            get { return this._SPI2InfoVis; }
            set
            {
                this.SetProperty(ref _SPI2InfoVis, value);
            }
        }
        public ushort SPI2InfoCol
        {
            get { return this._SPI2InfoCol; }
            set
            {
                this.SetProperty(ref _SPI2InfoCol, value);
            }
        }
        public string SPInfoVis
        {
            get { return this._SPInfoVis; }
            set
            {
                this.SetProperty(ref _SPInfoVis, value);
            }
        }
        public ushort SPInfoCol
        {
            get { return this._SPInfoCol; }
            set
            {
                this.SetProperty(ref _SPInfoCol, value);
            }
        }
        public string SPMoveVis
        {
            // SPMoveVis starts "Hidden" and btnLoginMoveVis starts "Visible".
            get { return this._SPMoveVis; }
            set
            {
                this.SetProperty(ref _SPMoveVis, value);
            }
        }
        public string btnLoginMoveVis
        {
            get { return this._btnLoginMoveVis; }
            set
            {
                this.SetProperty(ref _btnLoginMoveVis, value);
            }
        }
        public ushort LeftTabControlSel
        {
            // LeftTabControlSel starts at 0. Values beyond the number of tabs are stored without a
            // check.
            get { return this._LeftTabControlSel; }
            set
            {
                this.SetProperty(ref _LeftTabControlSel, value);
            }
        }

        
        public string tabItemUserVis
        {
            // Among the five tabs, only tabItemUserVis starts "Visible", and the others start
            // "Hidden".
            get { return this._tabItemUserVis; }
            set
            {
                this.SetProperty(ref _tabItemUserVis, value);
            }
        }
        public string tabItemEngVis
        {
            get { return this._tabItemEngVis; }
            set
            {
                this.SetProperty(ref _tabItemEngVis, value);
            }
        }
        public string tabItemDevVis
        {
            get { return this._tabItemDevVis; }
            set
            {
                this.SetProperty(ref _tabItemDevVis, value);
            }
        }
        public string tabItemUpgVis
        {
            get { return this._tabItemUpgVis; }
            set
            {
                this.SetProperty(ref _tabItemUpgVis, value);
            }
        }
        public string tabItemOptiVis
        {
            get { return this._tabItemOptiVis; }
            set
            {
                this.SetProperty(ref _tabItemOptiVis, value);
            }
        }

        public ushort tabItemUserWidth
        {
            // tabItemUserWidth and tabItemEngWidth start at 400, and the other three tab widths at
            // 0. Widths and visibilities are separate fields.
            get { return this._tabItemUserWidth; }
            set
            {
                this.SetProperty(ref _tabItemUserWidth, value);
            }
        }
        public ushort tabItemEngWidth
        {
            get { return this._tabItemEngWidth; }
            set
            {
                this.SetProperty(ref _tabItemEngWidth, value);
            }
        }
        public ushort tabItemDevWidth
        {
            get { return this._tabItemDevWidth; }
            set
            {
                this.SetProperty(ref _tabItemDevWidth, value);
            }
        }
        public ushort tabItemUpgWidth
        {
            get { return this._tabItemUpgWidth; }
            set
            {
                this.SetProperty(ref _tabItemUpgWidth, value);
            }
        }
        public ushort tabItemOptiWidth
        {
            get { return this._tabItemOptiWidth; }
            set
            {
                this.SetProperty(ref _tabItemOptiWidth, value);
            }
        }
        /// <summary>
        /// StrPwdSu writes the same field as PwdSu but without SetProperty. A view bound to PwdSu
        /// is not told of a change made here until a notifying setter runs.
        /// </summary>
        public string StrPwdSu {
            set
            {
                _strPwdSu = value;
            }
            get
            {
                return _strPwdSu;
            }
        }
        /// <summary>
        /// StrPwdEng shares _strPwdEng with PwdEng but raises no PropertyChanged when set.
        /// </summary>
        public string StrPwdEng
        {
            set
            {
                _strPwdEng = value;
            }
            get
            {
                return _strPwdEng;
            }
        }
        /// <summary>
        /// StrPwdUpg shares _strPwdUpg with PwdUpg but raises no PropertyChanged when set.
        /// </summary>
        public string StrPwdUpg
        {
            set
            {
                _strPwdUpg = value;
            }
            get
            {
                return _strPwdUpg;
            }
        }
        /// <summary>
        /// StrPwdOpti shares _strPwdOpti with PwdOpti but raises no PropertyChanged when set.
        /// </summary>
        public string StrPwdOpti
        {
            set
            {
                _strPwdOpti = value;
            }
            get
            {
                return _strPwdOpti;
            }
        }
        /// <summary>
        /// StrPwdMove shares _strPwdMove with PwdMove but raises no PropertyChanged when set.
        /// </summary>
        public string StrPwdMove
        {
            set
            {
                _strPwdMove = value;
            }
            get
            {
                return _strPwdMove;
            }
        }


        /// <summary>
        /// StrPwdZero shares _strPwdZero with PwdZero but raises no PropertyChanged when set.
        /// </summary>
        public string StrPwdZero
        {
            set
            {
                _strPwdZero = value;
            }
            get
            {
                return _strPwdZero;
            }
        }

        public string PwdEng
        {
            // OpenParam assigns the text from config.xml here, so after a load these getters
            // return the stored hash, not the password. Compare an entry with CheckPwd rather than
            // with ==.
            get { return this._strPwdEng; }
            set
            {
                this.SetProperty(ref _strPwdEng, value);
            }
        }
        public string PwdSu
        {
            get { return this._strPwdSu; }
            set
            {
                this.SetProperty(ref _strPwdSu, value);
            }
        }
        public string PwdUpg
        {
            get { return this._strPwdUpg; }
            set
            {
                this.SetProperty(ref _strPwdUpg, value);
            }
        }
        public string PwdOpti
        {
            get { return this._strPwdOpti; }
            set
            {
                this.SetProperty(ref _strPwdOpti, value);
            }
        }
        public string PwdMove
        {
            get { return this._strPwdMove; }
            set
            {
                this.SetProperty(ref _strPwdMove, value);
            }
        }
        public string PwdZero
        {
            get { return this._strPwdZero; }
            set
            {
                this.SetProperty(ref _strPwdZero, value);
            }
        }
        public int StartupStep
        {
            // StartupStep is a plain int with a notifying setter and no range check.
            get { return this._nStartupStep; }
            set
            {
                this.SetProperty(ref _nStartupStep, value);
            }
        }
        public string ErrMsg
        {
            // ErrMsg returns _strErrMsg, which starts null.
            get
            {
                return this._strErrMsg;
            }
            set
            {
                this.SetProperty(ref _strErrMsg, value);
            }
        }
        public UsrLvl UserLevel
        {
            // UserLevel starts at UsrLvl.ulUser from the initializer below.
            get { return this._userLevel; }
            set
            {
                this.SetProperty(ref _userLevel, value);
            }
        }

        // 通讯控制更新
        private UsrLvl _userLevel = UsrLvl.ulUser;
        /// <summary>
        /// CommDelay starts at 300 and CommStatus at 0.
        /// </summary>
        private int _nCommDelay = 300;
        private ushort _uCommStatus = 0;
        /// <summary>
        /// CommBlink, CountDown, MonitorTime and CommOk are plain public fields, so changing them
        /// raises no PropertyChanged.
        /// </summary>
        public int CommBlink = 0;
        public int CountDown = 0;
        public int MonitorTime = 0;
        public bool CommOk = false;
        /// <summary>
        /// The backing field of DtStartup is public, so it can be written without notifying.
        /// </summary>
        public DateTime _dtStartup = default(DateTime);
        /// <summary>
        /// The W twins for Prf and the PWM values start non-zero (1.0f and 10f), unlike their plain
        /// counterparts.
        /// </summary>
        private float _fPrfW = 1.0f;
        private float _lPwmW = 10f;
        private float _lPwmPRW = 10f;
        private float _fIdiW = 0F;
        /// <summary>
        /// _uSysSte starts at 4, so SysSte reports 4 before any assignment.
        /// </summary>
        private ushort _uSysSte = 4;
        public bool NeedDeviceInfo = true;                 // 首读标志
        /// <summary>
        /// The device info strings start as built-in texts and are replaced only through their
        /// properties.
        /// </summary>
        private string _strFirmwareVersion = "H_UV-1.0";
        private string _strSoftwareVersion = "S_UV-1.0";
        private string _strProductType = "PULSE-355-30K/3W";
        private string _strSerialNum = "DABA113240";
        
        /// <summary>
        /// _strOptiPause starts as "START".
        /// </summary>
        private string _strOptiPause = "START";

        /// <summary>
        /// Starting values for the EEPROM parameters shown through the Param properties.
        /// </summary>
        private Boolean _bParamDio = true;
        private Boolean _bParamQs = true;
        private Boolean _bParamExt = false;
        private Boolean _bParamSht = true;
        private float _fParamIdi = 5;
        private float _fParamIp = 4;
        private float _fParamIacc = 0.2f;
        private float _fParamIdec = 0.5f;
        private float _fParamTidi = 6;
        private float _fParamTip = 6;
        private float _fParamTacc = 1;
        private float _fParamTdec = 1;
        /// <summary>
        /// The six password fields each back both a Pwd property and a StrPwd property. OpenParam
        /// fills them from config.xml or from built-in values.
        /// </summary>
        private string _strPwdEng = "";
        private string _strPwdSu = "";
        private string _strPwdUpg = "";
        private string _strPwdOpti = "";
        private string _strPwdMove = "";
        private string _strPwdZero = "";


        // 安全码读取
        public ushort[] CtVerifyCode = new ushort[4];
        /// <summary>
        /// IsCodeUpdated and SetVerifyCode are plain flags, and CtVerifyCode above holds four
        /// ushort values.
        /// </summary>
        public Boolean IsCodeUpdated = false;    // Code Update
        public Boolean SetVerifyCode = false;    // Verify Set Code
        /// <summary>
        /// Each clear action has its own four-value code array and a state starting at
        /// VerifyCodeState.Initial. The upgrade has a state but no array.
        /// </summary>
        public ushort[] VerifyCodeClearTimer1 = new ushort[4];
        public ralletia.VerifyCodeState VerifyCodeStateClearTimer1 = VerifyCodeState.Initial;
        public ushort[] VerifyCodeClearTimer2 = new ushort[4];
        public ralletia.VerifyCodeState VerifyCodeStateClearTimer2 = VerifyCodeState.Initial;
        public ushort[] VerifyCodeClearTamper = new ushort[4];
        public ralletia.VerifyCodeState VerifyCodeStateClearTamper = VerifyCodeState.Initial;
        public ralletia.VerifyCodeState VerifyCodeStateUpgrade = VerifyCodeState.Initial;

        /// <summary>
        /// The error values start at 0 and EquipType at 0, with the equipment text set to "Debug".
        /// </summary>
        private ushort _bTimer1Err = 0;
        private ushort _bTimer2Err = 0;
        private ushort _bTamperErr = 0;
        private ushort _uEquipType = 0;
        private string _sEquipTypeRec = "Debug";
        private string _sImagePath = "images/toolbarbg.png";
        /// <summary>
        /// The Timer visibility texts start "Visible" and the alarm visibility texts start
        /// "Hidden".
        /// </summary>
        private string _Timer1V = "Visible";
        private string _Timer2V = "Visible";
        private string _Timer3V = "Visible";
        private string _TamperV = "Visible";
        private string _Timer1AlV = "Hidden";
        private string _Timer2AlV = "Hidden";
        private string _TamperAlV = "Hidden";
        /// <summary>
        /// The visibility parameters start at 0 and _sAgingVis starts "Hidden".
        /// </summary>
        private ushort _uAgingVisParam =0;
        private ushort _uPWMShowParam = 0;
        private ushort _uPulseNumberVisParam = 0;
        private ushort _uStartupTempSetParam = 0;
        private string _sAgingVis = "Hidden";
        /// <summary>
        /// Initial tab layout: the User and Eng widths are 400 and the others 0. Only the User tab
        /// starts visible.
        /// </summary>
        private ushort _tabItemOptiWidth = 0;
        private ushort _tabItemUpgWidth = 0;
        private ushort _tabItemDevWidth = 0;
        private ushort _tabItemEngWidth = 400;
        private ushort _tabItemUserWidth = 400;
        private string _tabItemOptiVis = "Hidden";
        private string _tabItemUpgVis = "Hidden";
        private string _tabItemDevVis = "Hidden";
        private string _tabItemEngVis = "Hidden";
        private string _tabItemUserVis = "Visible";
        /// <summary>
        /// The remaining view state starts at the values shown, and each changes only through its
        /// property.
        /// </summary>
        private ushort _LeftTabControlSel = 0;
        private string _SPMoveVis = "Hidden";
        private string _SPI2InfoVis= "Visible";
        private string _SPInfoVis = "Visible";
        private ushort _SPI2InfoCol = 2;
        private ushort _SPInfoCol = 4;
        private string _btnLoginMoveVis = "Visible";
        private string _StrPWMus = "PWM(%)";
        private string _StrbtnPBG = "#337ab7";
        private int _nStartupStep = 0;

        
        // 写寄存器设置
        public bool SetDio = false;
        /// <summary>
        /// More pending-request flags, plain bools with no notification. The names do not match the
        /// properties one to one; for example SetFps has no separate SetFpsW.
        /// </summary>
        public bool SetQs = false;
        public bool SetQsExt = false;
        public bool SetSht = false;
        public bool SetRst = false;
        public bool SetFps = false;

        public bool SetFpl = false;

        public bool SetPrfW = false;

        public bool SetPwmW = false;

        public bool SetIdiW = false;

        /// <summary>
        /// The flag names drop parts of the property names. For example SetTldW, SetTmotW, SetTqdW
        /// and SetTqswW sit beside the SetW properties of the same channels.
        /// </summary>
        public bool SetTk1SetW = false;
        public bool SetTk2SetW = false;

        public bool SetIdiMaxW = false;

        public bool SetIdiAutoW = false;

        public bool SetLD_VSetW = false;

        public bool SetLD_VMaxW = false;

        public bool SetTevMaxW = false;

        public bool SetTevMinW = false;

        public bool SetTlaSetW = false;

        public bool SetTlaMaxW = false;

        public bool SetTlaMinW = false;

        public bool SetTldW = false;

        public bool SetTmotW = false;

        public bool SetTqdW = false;

        public bool SetTqswW = false;



        public bool SetTldMaxW = false;

        public bool SetTldMinW = false;

        public bool SetTmotMaxW = false;

        public bool SetTmotMinW = false;

        public bool SetTqdMaxW = false;

        public bool SetTqdMinW = false;

        public bool SetTqswMaxW = false;

        public bool SetTqswMinW = false;

        public bool SetTstartupW = false;

        public bool SetGateMode = false;

        public bool SetModuSel = false;

        public bool SetMode = false;

        public bool SetOptimize = false;

        /// <summary>
        /// The Tk1 and Tk2 optimize flags come in up and down pairs, with SetOptimize above them.
        /// </summary>
        public bool SetTk1UpOptimize = false;
        public bool SetTk1DownOptimize = false;
        public bool SetTk2UpOptimize = false;
        public bool SetTk2DownOptimize = false;
        public bool SetLaserOn = false;
        public bool SetLaserOff = false;
        /// <summary>
        /// The motor move flags: forward and back for rows and columns, micro moves, and a zero
        /// request.
        /// </summary>
        public bool BMoveColF = false;
        public bool BMoveColB = false;
        public bool BMoveF= false;
        public bool BMoveB = false;
        public bool BMotorZero = false;
        public bool BMicroMoveF = false;
        public bool BMicroMoveB = false;
        public bool BMicroMoveColF = false;
        public bool BMicroMoveColB = false;
        /// <summary>
        /// The motor time, column limit and status request flags are plain bools.
        /// </summary>
        public bool SetMotorTime = false;
        public bool SetColumnsMax = false;
        public bool SetMotorSta = false;
        /// <summary>
        /// The mode write request flags match the plain/W mode pairs declared above.
        /// </summary>
        public bool SetDeviceModeW = false;
        public bool SetRunModeW = false;
        public bool SetQDriverModeW = false;
        public bool SetLD_VModeW = false;
        public bool SetQS_TYPEW = false;
        public bool SetLF_EnableW = false;


        /// <summary>
        /// SetInterLock is a plain bool, like the other request flags.
        /// </summary>
        public bool SetInterLock = false;

        /// <summary>
        /// Marks a stored password: "pbkdf2:" + salt + ":" + PBKDF2-SHA256 hash, both Base64.
        /// </summary>
        private const string PwdHashPrefix = "pbkdf2:";

        /// <summary>
        /// Salted hash of a password, as config.xml keeps it. A value that is already a hash, or
        /// null, is returned as it is.
        /// </summary>
        public static string HashPwd(string pwd)
        {
            // Returning a prefixed value unchanged means a hash passes through repeated saves
            // without being hashed again. A null password also passes through as null.
            if (pwd == null || pwd.StartsWith(PwdHashPrefix))
                return pwd;
            // A fresh 16-byte salt is drawn on every call, so hashing the same password twice
            // gives two different strings, and both still verify with CheckPwd.
            byte[] salt = new byte[16];
            // The salt comes from the cryptographic random generator.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            // 10000 iterations of PBKDF2 with SHA-256 give a 32-byte key. The 16-byte salt becomes
            // 24 Base64 characters and the key 44, so the result is 7 + 24 + 1 + 44 = 76
            // characters.
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(pwd, salt, 10000, HashAlgorithmName.SHA256))
                return PwdHashPrefix + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(kdf.GetBytes(32));
        }

        /// <summary>
        /// True when the entered password matches the stored one: a hash from config.xml, or a
        /// plain value (the built-in ones, a password changed in this session, an older file).
        /// </summary>
        public static bool CheckPwd(string stored, string pwd)
        {
            // Without the prefix, the stored value is compared as plain text, ordinal and
            // case-sensitive. A null stored value matches only a null entry.
            if (stored == null || !stored.StartsWith(PwdHashPrefix))
                return stored == pwd;
            // The Base64 alphabet contains no colon, so a value written by HashPwd splits into
            // exactly three parts: the prefix word, the salt and the hash.
            string[] parts = stored.Split(':');
            // The iteration count and algorithm must match HashPwd, or every stored hash fails.
            // Bad Base64 in the salt throws FormatException, a missing part throws
            // IndexOutOfRangeException, and a null entry throws ArgumentNullException; none of
            // these is caught here.
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(pwd, Convert.FromBase64String(parts[1]), 10000, HashAlgorithmName.SHA256))
                return Convert.ToBase64String(kdf.GetBytes(32)) == parts[2];
        }

        /// <summary>
        /// Writes the six access-level passwords to config.xml as salted hashes, replacing the
        /// whole file on every call. Exceptions from Save, such as a read-only file or folder, are
        /// not caught here and reach the caller.
        /// </summary>
        public void SaveParam()
        {
            XDocument xdoc = new XDocument();

            // The root element is built directly and its Save call writes it as the root of the
            // file.
            XElement xe = new XElement("miberen");

            // The ver element is written as fixed text, and OpenParam never reads it back.
            xe.SetElementValue("ver", "1.0.18.803");

            XElement xe1 = new XElement("laser");
            // Only the file gets the hashes; the properties keep their current values. Values
            // already hashed by a load keep their salt. A null password writes no element, because
            // SetElementValue with null leaves the child out.
            xe1.SetElementValue("eng", HashPwd(this.PwdEng));
            xe1.SetElementValue("su", HashPwd(this.PwdSu));
            xe1.SetElementValue("upg", HashPwd(this.PwdUpg));
            xe1.SetElementValue("opti", HashPwd(this.PwdOpti));
            xe1.SetElementValue("move", HashPwd(this.PwdMove));
            xe1.SetElementValue("zero", HashPwd(this.PwdZero));
            xe.Add(xe1);
            // The relative path resolves against the process's current working directory, which
            // need not be the executable's folder.
            xe.Save("./config.xml");
        }
        /// <summary>
        /// Loads the six access-level passwords from config.xml, as SaveParam hashed them (CheckPwd
        /// compares an entry with them). Any exception while loading or reading replaces all six
        /// with the built-in values in the catch block. That covers a missing file, malformed XML,
        /// a file that cannot be opened, or a document without a laser element. Nothing is written
        /// back, so the file on disk stays as it was until SaveParam runs.
        /// </summary>
        public void OpenParam()
        {
            try
            {
                // A missing or unreadable file, or malformed XML, throws here and goes to the
                // catch block.
                XDocument xdoc = XDocument.Load("./config.xml");

                XElement xecd = xdoc.Root;
                // Element returns null when there is no laser child, and the next line then throws
                // NullReferenceException, which is caught below.
                XElement found = xecd.Element("laser");

                // Casting a missing child element to string yields null without throwing. A single
                // absent entry therefore becomes a null password, and only a missing laser element
                // falls back to the built-in values.
                PwdEng = (string)found.Element("eng");
                PwdSu = (string)found.Element("su");
                PwdUpg = (string)found.Element("upg");
                PwdOpti = (string)found.Element("opti");
                PwdMove = (string)found.Element("move");
                PwdZero = (string)found.Element("zero");
            }
            catch (Exception)
            {
                // The built-in values are plain text, so CheckPwd compares them directly.
                // Assigning them through the Pwd properties raises PropertyChanged.
                PwdEng = "<ENG_PASSWORD>";
                PwdSu = "<SU_PASSWORD>";
                PwdUpg = "<UPG_PASSWORD>";
                PwdOpti = "<OPTI_PASSWORD>";
                PwdMove = "<MOVE_PASSWORD>";
                PwdZero = "<ZERO_PASSWORD>";
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// object.Equals boxes value types and compares by value, so a float NaN counts as equal to
        /// NaN and assigning it again raises nothing. Arrays and collections compare by reference,
        /// while strings compare by content.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;

            
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the calling thread before SetProperty returns.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            // Returns true only when the value changed, though none of the callers in this class
            // use the result.
            return true;
        }
        #region =============================================info
        /// <summary>
        /// Assigning a new collection through AlmMsgLst notifies; assigning the public _almMsgLst
        /// field directly does not.
        /// </summary>
        public AsyncObservableCollection<AlarmMessage> AlmMsgLst
        {
            get
            {
                return this._almMsgLst;
            }
            set
            {
                SetProperty(ref _almMsgLst, value);
            }
        }
        #endregion



        /// <summary>
        /// The settings message list is public as a field and also as SettingMsg, with the same
        /// rule: only the property setter notifies.
        /// </summary>
        public AsyncObservableCollection<AlarmMessage> _settingmsg = new AsyncObservableCollection<AlarmMessage>();
        public AsyncObservableCollection<AlarmMessage> SettingMsg
        {
            get
            {
                return this._settingmsg;
            }
            set
            {
                SetProperty(ref _settingmsg, value);
            }
        }

         /// <summary>
         /// The burning message list follows the same field-plus-property pattern as the other
         /// message lists.
         /// </summary>
         public AsyncObservableCollection<AlarmMessage> _burnningmsg = new AsyncObservableCollection<AlarmMessage>();
         public AsyncObservableCollection<AlarmMessage> BurnningMsg
         {
             get
             {
                 return this._burnningmsg;
             }
             set
             {
                 SetProperty(ref _burnningmsg, value);
             }
         }


         /// <summary>
         /// The optimize message list follows the same field-plus-property pattern.
         /// </summary>
         public AsyncObservableCollection<AlarmMessage> _optimizemsg=new AsyncObservableCollection<AlarmMessage>();
         public AsyncObservableCollection<AlarmMessage> OptimizeMsg
         {
             get
             {
                 return this._optimizemsg;
             }
             set
             {
                 SetProperty(ref _optimizemsg, value);
             }
         }


        #region ========================最新数据曲线绑定======================
        /// <summary>
        /// 声明 SeriesCollection 类型的属性，数据集合属性，ColumnsVisualization支持绑定
        /// </summary>
        public SeriesCollection SeriesCollection { get; set; }
        /// <summary>
        /// 声明List<string> 类型的属性，Chart显示的坐标
        /// </summary>
        public List<string> Labels { get; set; }
        /// <summary>
        /// BlinkQsExt, SeriesCollection and Labels are auto-properties with no PropertyChanged.
        /// Replacing one of them after a view has bound to it does not refresh that view.
        /// </summary>
        public bool BlinkQsExt { get; set; }		
        

        #endregion
    }
}
