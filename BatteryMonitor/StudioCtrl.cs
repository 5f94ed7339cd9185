/*
 * Holds the bindable state of a battery monitoring front end: link and login flags, voltage and
 * current gauge band limits, live pack and group readings, lists of cell, temperature and state
 * variables, protocol details and the remote board's identity. Every property setter stores its
 * value and then raises PropertyChanged through OnPropertyChanged, so a WPF view bound to an
 * instance refreshes. A few setters also derive other values: version strings from packed
 * integers, the record save flag from recording state, and the per-pack refresh interval from
 * FreshDuty and the PacksScanFlag mask. Public fields such as the CP_ settings, counters and
 * FreshDutyTimeSpan raise no events, so bindings to them never refresh. The static helpers at the
 * end read and write the appSettings section of the application's own configuration, and each
 * helper opens that configuration afresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using DevExpress.Xpf.Gauges;
namespace BatteryMonitor
{
    /// <summary>
    /// INotifyPropertyChanged is implemented by hand, and no setter compares the new value with the
    /// old one. The change event therefore fires on every assignment, even when the same value is
    /// written again.
    /// </summary>
    public class StudioCtrl : INotifyPropertyChanged
    {
        /// <summary>
        /// The text is fixed and returned on every read. With no setter it never raises a change
        /// event, so changing the displayed version means changing this literal.
        /// </summary>
        public string SoftWareName
        {
            get { return "Battery Monitor V2.1.13"; }
        }

        /// <summary>
        /// Gudest starts true, while Administor and SnAdmin start false. Each setter only stores
        /// the value and notifies; none of the three clears the others, so any combination can be
        /// set.
        /// </summary>
        private bool gudest = true;
        public bool Gudest
        {
            get { return gudest; }
            set
            {
                gudest = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Gudest"));
            }
        }

        private bool administor = false;
        public bool Administor
        {
            get { return administor; }
            set
            {
                administor = value;               
                OnPropertyChanged(new PropertyChangedEventArgs("Administor"));
            }
        }

        private bool snAdmin = false;
        public bool SnAdmin
        {
            get { return snAdmin; }
            set
            {
                snAdmin = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SnAdmin"));
            }
        }

        /// <summary>
        /// Being static, this single list is shared by every StudioCtrl instance for the life of
        /// the process. It is a plain List with no property wrapper, so adding or removing items
        /// notifies nothing.
        /// </summary>
        public static List<PackInfoVar> packInfoList = new List<PackInfoVar>();

        bool isDisplayEnvTmp = false;
        public bool IsDisplayEnvTmp
        {
            get { return isDisplayEnvTmp; }
            set
            {
                isDisplayEnvTmp = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsDisplayEnvTmp"));
            }
        }
        bool isDisplayPwrTmp = false;
        public bool IsDisplayPwrTmp
        {
            get { return isDisplayPwrTmp; }
            set
            {
                isDisplayPwrTmp = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsDisplayPwrTmp"));
            }
        }


        /// <summary>
        /// UploadingAllParas and RcvTimeoutErrCount are public fields, not properties. Code reads
        /// and writes them directly, and a binding to them would not see updates.
        /// </summary>
        public bool UploadingAllParas = false;

        public int RcvTimeoutErrCount = 0;

        private bool compactWarn = true;//紧凑型告警
        public bool CompactWarn
        {
            get
            {
                return compactWarn;
            }
            set
            {
                compactWarn = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CompactWarn"));
            }
        }

        private bool login = false;
        public bool Login
        {
            get
            {
                return login;
            }
            set
            {
                login = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Login"));
            }
        }
        /// <summary>
        /// ProtocolLoaded, CommPortSelected and ParamLoaded are independent flags; no setter here
        /// ties one to another, so callers must keep them consistent themselves.
        /// </summary>
        private bool protocolLoaded = false;
        public bool ProtocolLoaded
        {
            get
            {
                return protocolLoaded;
            }
            set
            {
                protocolLoaded = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ProtocolLoaded"));
            }
        }

        private bool commPortSelected = false;
        public bool CommPortSelected
        {
            get
            {
                return commPortSelected;
            }
            set
            {
                commPortSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CommPortSelected"));
            }
        }

        //链接状态
        private LinkStatusEnum linkStatus = LinkStatusEnum.LINK_OFF;
        public LinkStatusEnum LinkStatus
        {
            get
            {
                return linkStatus;
            }
            set
            {
                linkStatus = value;
                // LinkOn, LinkOff, Linking and Breaking are computed from linkStatus and have no
                // setters. Their change events must be raised here, or controls bound to them keep
                // the previous state.
                OnPropertyChanged(new PropertyChangedEventArgs("LinkStatus"));
                OnPropertyChanged(new PropertyChangedEventArgs("LinkOn"));
                OnPropertyChanged(new PropertyChangedEventArgs("LinkOff"));
                OnPropertyChanged(new PropertyChangedEventArgs("Linking"));
                OnPropertyChanged(new PropertyChangedEventArgs("Breaking"));
            }
        }
        /// <summary>
        /// Each of these flags is true for exactly one LinkStatusEnum value. They read the field
        /// directly, so their values change the moment linkStatus changes, but their events come
        /// only from the LinkStatus setter above.
        /// </summary>
        public bool LinkOn { get { return linkStatus == LinkStatusEnum.LINK_ON; } }
        public bool LinkOff { get { return linkStatus == LinkStatusEnum.LINK_OFF; } }        
        public bool Linking { get { return linkStatus == LinkStatusEnum.LINKING; } }
        public bool Breaking { get { return linkStatus == LinkStatusEnum.BREAKING; } }

        //上位机自动发送读取上位机监控变量请求
        private bool autoFlash = true;
        public bool AutoFlash
        {
            get { return autoFlash; }
            set { autoFlash = value; OnPropertyChanged(new PropertyChangedEventArgs("AutoFlash")); }
        }
        
        /// <summary>
        /// UploadingAllHistoryWarn and NextHistoryWarn are plain notifying flags; nothing in this
        /// class reads them.
        /// </summary>
        private bool uploadingAllHistoryWarn = false;
        public bool UploadingAllHistoryWarn
        {
            get { return uploadingAllHistoryWarn; }
            set { uploadingAllHistoryWarn = value; OnPropertyChanged(new PropertyChangedEventArgs("UploadingAllHistoryWarn")); }
        }
        private bool nextHistoryWarn = false;
        public bool NextHistoryWarn
        {
            get { return nextHistoryWarn; }
            set { nextHistoryWarn = value; OnPropertyChanged(new PropertyChangedEventArgs("NextHistoryWarn")); }
        }
        private bool paramLoaded = false;
        public bool ParamLoaded
        {
            get { return paramLoaded; }
            set { paramLoaded = value; OnPropertyChanged(new PropertyChangedEventArgs("ParamLoaded")); }
        }

        //上位机软件监控变量仪表
        private int voltRangeStartValue = 0;
        /// <summary>
        /// The voltage defaults tile the 0–100 scale with five bands, each End equal to the next
        /// Start: protection 0–10, warning 10–30, normal 30–53, warning 53–80, protection 80–100.
        /// The setters accept any value and check neither order, overlap nor gaps, so code that
        /// moves one bound must move its neighbour to keep the bands contiguous and inside
        /// VoltRangeStartValue..VoltRangeEndValue.
        /// </summary>
        private int voltRangeEndValue = 100;
        private uint voltMajorIntervalCount = 10;
        /// <summary>
        /// RangeValue is the gauge library's type for a band bound, built here from a plain number.
        /// To move a bound, assign a new RangeValue through its property so the change event fires.
        /// </summary>
        private RangeValue voltLowProtStartValue = new RangeValue(0);
        private RangeValue voltLowProtEndValue = new RangeValue(10);
        private RangeValue voltLowWarnStartValue = new RangeValue(10);
        private RangeValue voltLowWarnEndValue = new RangeValue(30);
        private RangeValue voltNormalStartValue = new RangeValue(30);
        private RangeValue voltNormalEndValue = new RangeValue(53);
        private RangeValue voltHighWarnStartValue = new RangeValue(53);
        private RangeValue voltHighWarnEndValue = new RangeValue(80);
        private RangeValue voltHighProtStartValue = new RangeValue(80);
        private RangeValue voltHighProtEndValue = new RangeValue(100);
        public int VoltRangeStartValue
        {
            get { return voltRangeStartValue; }
            set { voltRangeStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltRangeStartValue")); }
        }
        public int VoltRangeEndValue
        {
            get { return voltRangeEndValue; }
            set { voltRangeEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltRangeEndValue")); }
        }
        public uint VoltMajorIntervalCount
        {
            get { return voltMajorIntervalCount; }
            set { voltMajorIntervalCount = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltMajorIntervalCount")); }
        }

        public RangeValue VoltLowProtStartValue
        {
            get { return voltLowProtStartValue; }
            set { voltLowProtStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltLowProtStartValue"));  }
        }
        public RangeValue VoltLowProtEndValue
        {
            get { return voltLowProtEndValue; }
            set { voltLowProtEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltLowProtEndValue")); }
        }

        public RangeValue VoltLowWarnStartValue
        {
            get { return voltLowWarnStartValue; }
            set { voltLowWarnStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltLowWarnStartValue")); }
        }
        public RangeValue VoltLowWarnEndValue
        {
            get { return voltLowWarnEndValue; }
            set { voltLowWarnEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltLowWarnEndValue")); }
        }

        public RangeValue VoltNormalStartValue
        {
            get { return voltNormalStartValue; }
            set { voltNormalStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltNormalStartValue")); }
        }
        public RangeValue VoltNormalEndValue
        {
            get { return voltNormalEndValue; }
            set { voltNormalEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltNormalEndValue")); }
        }

        public RangeValue VoltHighWarnStartValue
        {
            get { return voltHighWarnStartValue; }
            set { voltHighWarnStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltHighWarnStartValue")); }
        }
        public RangeValue VoltHighWarnEndValue
        {
            get { return voltHighWarnEndValue; }
            set { voltHighWarnEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltHighWarnEndValue")); }
        }

        public RangeValue VoltHighProtStartValue
        {
            get { return voltHighProtStartValue; }
            set { voltHighProtStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltHighProtStartValue")); }
        }
        public RangeValue VoltHighProtEndValue
        {
            get { return voltHighProtEndValue; }
            set { voltHighProtEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltHighProtEndValue")); }
        }
        //---------------------电流仪表
        private int curRangeStartValue = -200;
        /// <summary>
        /// The current scale is symmetric about zero, from -200 to 200, and its bands mirror each
        /// other: protection -200..-160 and 160..200, warning -160..-100 and 100..160, normal
        /// -100..100. As with voltage, nothing here enforces this layout when bounds are
        /// reassigned.
        /// </summary>
        private int curRangeEndValue = 200;
        private uint curMajorIntervalCount = 10;
        private RangeValue curLowProtStartValue = new RangeValue(-200);
        private RangeValue curLowProtEndValue = new RangeValue(-160);
        private RangeValue curLowWarnStartValue = new RangeValue(-160);
        private RangeValue curLowWarnEndValue = new RangeValue(-100);
        private RangeValue curNormalStartValue = new RangeValue(-100);
        private RangeValue curNormalEndValue = new RangeValue(100);
        private RangeValue curHighWarnStartValue = new RangeValue(100);
        private RangeValue curHighWarnEndValue = new RangeValue(160);
        private RangeValue curHighProtStartValue = new RangeValue(160);
        private RangeValue curHighProtEndValue = new RangeValue(200);
        public int CurRangeStartValue
        {
            get { return curRangeStartValue; }
            set { curRangeStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurRangeStartValue")); }
        }
        public int CurRangeEndValue
        {
            get { return curRangeEndValue; }
            set { curRangeEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurRangeEndValue")); }
        }
        public uint CurMajorIntervalCount
        {
            get { return curMajorIntervalCount; }
            set { curMajorIntervalCount = value; OnPropertyChanged(new PropertyChangedEventArgs("CurMajorIntervalCount")); }
        }

        /// <summary>
        /// Each pair of Start and End properties below describes one band, and the pairs follow the
        /// same order as the fields above, from low protection up to high protection.
        /// </summary>
        public RangeValue CurLowProtStartValue
        {
            get { return curLowProtStartValue; }
            set { curLowProtStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurLowProtStartValue")); }
        }
        public RangeValue CurLowProtEndValue
        {
            get { return curLowProtEndValue; }
            set { curLowProtEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurLowProtEndValue")); }
        }

        public RangeValue CurLowWarnStartValue
        {
            get { return curLowWarnStartValue; }
            set { curLowWarnStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurLowWarnStartValue")); }
        }
        public RangeValue CurLowWarnEndValue
        {
            get { return curLowWarnEndValue; }
            set { curLowWarnEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurLowWarnEndValue")); }
        }

        public RangeValue CurNormalStartValue
        {
            get { return curNormalStartValue; }
            set { curNormalStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurNormalStartValue")); }
        }
        public RangeValue CurNormalEndValue
        {
            get { return curNormalEndValue; }
            set { curNormalEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurNormalEndValue")); }
        }

        public RangeValue CurHighWarnStartValue
        {
            get { return curHighWarnStartValue; }
            set { curHighWarnStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurHighWarnStartValue")); }
        }
        public RangeValue CurHighWarnEndValue
        {
            get { return curHighWarnEndValue; }
            set { curHighWarnEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurHighWarnEndValue")); }
        }

        public RangeValue CurHighProtStartValue
        {
            get { return curHighProtStartValue; }
            set { curHighProtStartValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurHighProtStartValue")); }
        }
        public RangeValue CurHighProtEndValue
        {
            get { return curHighProtEndValue; }
            set { curHighProtEndValue = value; OnPropertyChanged(new PropertyChangedEventArgs("CurHighProtEndValue")); }
        }

        
        private string workModeText;
        public string WorkModeText
        {
            get { return workModeText; }
            set { workModeText = value; OnPropertyChanged(new PropertyChangedEventArgs("WorkModeText")); }
        }

        /// <summary>
        /// BatterySOC is a float with no range check, so the setter stores whatever the caller
        /// computed.
        /// </summary>
        private float batterySOC;
        public float BatterySOC
        {
            get { return batterySOC; }
            set { batterySOC = value; OnPropertyChanged(new PropertyChangedEventArgs("BatterySOC")); }
        }
        /// <summary>
        /// LogFrameEnable starts true. Nothing in this class reads it, so whatever logging it
        /// controls is decided by its readers.
        /// </summary>
        private bool logFrameEnable = true;
        public bool LogFrameEnable
        {
            get { return logFrameEnable; }
            set { logFrameEnable = value; OnPropertyChanged(new PropertyChangedEventArgs("LogFrameEnable")); }
        }

        private string paraModualName;
        public string ParaModualName
        {
            get { return paraModualName; }
            set { paraModualName = value; OnPropertyChanged(new PropertyChangedEventArgs("ParaModualName")); }   
        }
        private string boardSN;
        public string BoardSN
        {
            get { return boardSN; }
            set { boardSN = value; OnPropertyChanged(new PropertyChangedEventArgs("BoardSN")); }
        }
        private string batSN;
        public string BatSN
        {
            get { return batSN; }
            set { batSN = value; OnPropertyChanged(new PropertyChangedEventArgs("BatSN")); }
        }
        
        /// <summary>
        /// ModuleInfoList, ModuleCellListBox and ModuleTmprListBox are plain Lists. A bound view
        /// sees a change only when a whole new list is assigned through the setter, not when items
        /// are added to or removed from the existing list.
        /// </summary>
        private List<ModuleInfo> moduleInfoList = new List<ModuleInfo>();
        public List<ModuleInfo> ModuleInfoList {
            get { return moduleInfoList; }
            set { moduleInfoList = value; OnPropertyChanged(new PropertyChangedEventArgs("ModuleInfoList")); }
        }
        private List<DigitVar> moduleCellListBox = new List<DigitVar>();
        public List<DigitVar> ModuleCellListBox
        {
            get { return moduleCellListBox; }
            set { moduleCellListBox = value; OnPropertyChanged(new PropertyChangedEventArgs("ModuleCellListBox")); }
        }
        private List<DigitVar> moduleTmprListBox = new List<DigitVar>();
        public List<DigitVar> ModuleTmprListBox
        {
            get { return moduleTmprListBox; }
            set { moduleTmprListBox = value; OnPropertyChanged(new PropertyChangedEventArgs("ModuleTmprListBox")); }
        }

        /// <summary>
        /// ObservableCollection raises its own collection-changed events, so cells can be added,
        /// removed or replaced in place. The property setter is needed only to swap in a different
        /// collection instance.
        /// </summary>
        private ObservableCollection<DigitVar> batCellListbox = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> BatCellListbox {
            get { return batCellListbox; }
            set { batCellListbox = value; OnPropertyChanged(new PropertyChangedEventArgs("BatCellListbox")); }
        }

        private ObservableCollection<DigitVar> batTmprListbox = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> BatTmprListbox
        {
            get { return batTmprListbox; }
            set { batTmprListbox = value; OnPropertyChanged(new PropertyChangedEventArgs("BatTmprListbox")); }
        }

        private ObservableCollection<DigitVar> otherDataList = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> OtherDataList {
            get { return otherDataList; }
            set { otherDataList = value; OnPropertyChanged(new PropertyChangedEventArgs("OtherDataList")); }
        }

        /// <summary>
        /// The CAN and serial port protocol lists are separate collections of the same model type,
        /// so an entry added to one does not appear in the other.
        /// </summary>
        private ObservableCollection<CustomPotocolSwitchModel> canProtocolList = new ObservableCollection<CustomPotocolSwitchModel>();
        public ObservableCollection<CustomPotocolSwitchModel> CanProtocolList
        {
            get { return canProtocolList; }
            set { canProtocolList = value; OnPropertyChanged(new PropertyChangedEventArgs("CanProtocolList")); }
        }

        private ObservableCollection<CustomPotocolSwitchModel> serialPortProtocolList = new ObservableCollection<CustomPotocolSwitchModel>();
        public ObservableCollection<CustomPotocolSwitchModel> SerialPortProtocolList
        {
            get { return serialPortProtocolList; }
            set { serialPortProtocolList = value; OnPropertyChanged(new PropertyChangedEventArgs("SerialPortProtocolList")); }
        }

        private ObservableCollection<DigitVar> customizeListBox = new ObservableCollection<DigitVar>();
        public ObservableCollection<DigitVar> CustomizeListBox {
            get { return customizeListBox; }
            set { customizeListBox = value; OnPropertyChanged(new PropertyChangedEventArgs("CustomizeListBox")); }
        }


        /// <summary>
        /// State variables are split into two collections, normal states and warn/protect states.
        /// Nothing here moves a StateVar between them.
        /// </summary>
        private ObservableCollection<StateVar> normalStateListBox = new ObservableCollection<StateVar>();
        public ObservableCollection<StateVar> NormalStateListBox {
            get { return normalStateListBox; }
            set { normalStateListBox = value; OnPropertyChanged(new PropertyChangedEventArgs("NormalStateListBox")); }
        }
        private ObservableCollection<StateVar> warnAndProtectStateListBox = new ObservableCollection<StateVar>();
        public ObservableCollection<StateVar> WarnAndProtectStateListBox {
            get { return warnAndProtectStateListBox; }
            set { warnAndProtectStateListBox = value; OnPropertyChanged(new PropertyChangedEventArgs("WarnAndProtectStateListBox")); }
        }

        /// <summary>
        /// The default is the literal "Normal" rather than a resource lookup, so it does not follow
        /// the resource-based defaults used further down.
        /// </summary>
        private string commStateStr = "Normal";
        public string CommStateStr
        {
            get { return commStateStr; }
            set { commStateStr = value; OnPropertyChanged(new PropertyChangedEventArgs("CommStateStr")); }
        }
        /// <summary>
        /// The table starts with no columns. Rows can be added only after columns exist, so callers
        /// either add columns to this table or assign a prepared one.
        /// </summary>
        private DataTable frameRecordTable = new DataTable();
        public DataTable FrameRecordTable {
            get { return frameRecordTable; }
            set { frameRecordTable = value; OnPropertyChanged(new PropertyChangedEventArgs("FrameRecordTable")); }
        }
        private bool isHexDisplay = false;
        public bool IsHexDisplay {
            get { return isHexDisplay; }
            set { isHexDisplay = value; OnPropertyChanged(new PropertyChangedEventArgs("IsHexDisplay")); }
        }
        /// <summary>
        /// SystemTimeStr has no setter and changes only through TimeUpdate. Its initial text
        /// "00:00:00" is shorter than the date-and-time format TimeUpdate writes.
        /// </summary>
        private string systemTimeStr = "00:00:00";
        public string SystemTimeStr
        {
            get { return systemTimeStr; }
        }
        /// <summary>
        /// This is a write-only trigger whose assigned value is ignored. Any assignment stamps the
        /// current local time as yyyy-MM-dd HH:mm:ss and raises the event for SystemTimeStr, not
        /// for TimeUpdate. For example, setting it to true or false once a second keeps the clock
        /// text current.
        /// </summary>
        public bool TimeUpdate
        {
            set
            {
                systemTimeStr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                OnPropertyChanged(new PropertyChangedEventArgs("SystemTimeStr"));
            }
        }
        /// <summary>
        /// The text is captured once when the instance is constructed. After that it changes only
        /// through the setter, never by itself.
        /// </summary>
        private string boardDateTimeStr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        public string BoardDateTimeStr
        {
            get { return boardDateTimeStr; }
            set { boardDateTimeStr = value; OnPropertyChanged(new PropertyChangedEventArgs("BoardDateTimeStr")); }
        }
        /// <summary>
        /// These three defaults are read from Application.Current.Resources at construction, so an
        /// instance built while Application.Current is null throws. A key missing from the
        /// resources leaves the field null. The fields are public as well, and writing one directly
        /// skips the change event that the matching property raises.
        /// </summary>
        public string hostProtocolFileName = (string)Application.Current.Resources["StudioCtrl_PleaseLoad"];
        public string HostProtocolFileName
        {
            get { return hostProtocolFileName; }
            set { hostProtocolFileName = value; OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolFileName")); }
        }
        public string hostProtocolName = (string)Application.Current.Resources["StudioCtrl_PleaseLoad"];
        public string HostProtocolName
        {
            get { return hostProtocolName; }
            set { hostProtocolName = value; OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolName")); }
        }
        public string hostProtocolVerStr = (string)Application.Current.Resources["StudioCtrl_PleaseLoad"];
        public string HostProtocolVerStr
        {
            get { return hostProtocolVerStr; }
            set { hostProtocolVerStr = value; OnPropertyChanged(new PropertyChangedEventArgs("HostProtocolVerStr")); }
        }
        private string remoteFactureName;
        public string RemoteFactureName
        {
            get { return remoteFactureName; }
            set { remoteFactureName = value; OnPropertyChanged(new PropertyChangedEventArgs("RemoteFactureName")); }
        }
        private string remoteModualName;
        public string RemoteModualName
        {
            get { return remoteModualName; }
            set { remoteModualName = value; OnPropertyChanged(new PropertyChangedEventArgs("RemoteModualName")); }
        }

        /// <summary>
        /// RemoteModualNameIsErro is a separate flag. Setting RemoteModualName does not update it,
        /// so whatever compares the name must set the flag itself.
        /// </summary>
        private bool remoteModualNameIsErro = false;
        public bool RemoteModualNameIsErro
        {
            get { return remoteModualNameIsErro; }
            set { remoteModualNameIsErro = value; OnPropertyChanged(new PropertyChangedEventArgs("RemoteModualNameIsErro")); }
        }

        /// <summary>
        /// The version is packed as major in the bits above the low byte and minor in the low byte,
        /// both printed in decimal. For example, 0x0102 (258) becomes "1.2" and 0x010A becomes
        /// "1.10". The setter raises no event for RemoteSoftwareVer itself; the view learns of the
        /// change through RemoteSoftwareVerStr. Writing the public field directly leaves the string
        /// unchanged.
        /// </summary>
        public int remoteSoftwareVer;
        public int RemoteSoftwareVer
        {
            get { return remoteSoftwareVer; }
            set
            {
                remoteSoftwareVer = value;
                RemoteSoftwareVerStr = string.Format("{0}.{1}", remoteSoftwareVer >> 8, remoteSoftwareVer & 0xFF);
            }
        }
        private string remoteSoftwareVerStr;
        public string RemoteSoftwareVerStr
        {
            get { return remoteSoftwareVerStr; }
            set { remoteSoftwareVerStr = value; OnPropertyChanged(new PropertyChangedEventArgs("RemoteSoftwareVerStr")); }
        }

        /// <summary>
        /// The protocol version is packed in one byte, with the high nibble as major and the low
        /// nibble as minor. For example, 0x21 becomes "2.1" and 0x1A becomes "1.10". As with the
        /// software version, only RemoteProtocolVerStr raises an event, and writing the public
        /// field directly skips the string update.
        /// </summary>
        public byte remoteProtocolVer;
        public byte RemoteProtocolVer
        {
            get { return remoteProtocolVer; }
            set
            {
                remoteProtocolVer = value;
                RemoteProtocolVerStr = string.Format("{0}.{1}", remoteProtocolVer >> 4, remoteProtocolVer & 0x0F);
            }
        }
        private string remoteProtocolVerStr;
        public string RemoteProtocolVerStr
        {
            get { return remoteProtocolVerStr; }
            set { remoteProtocolVerStr = value; OnPropertyChanged(new PropertyChangedEventArgs("RemoteProtocolVerStr")); }
        }

        /// <summary>
        /// These DigitVar references start as null and stay null until something assigns them.
        /// Bindings to their members show nothing until then.
        /// </summary>
        private DigitVar batVoltDigitVar;
        public DigitVar BatVoltDigitVar
        {
            get { return batVoltDigitVar; }
            set { batVoltDigitVar = value; OnPropertyChanged(new PropertyChangedEventArgs("BatVoltDigitVar")); }
        }
        private DigitVar batAmpDigitVar;
        public DigitVar BatAmpDigitVar
        {
            get { return batAmpDigitVar; }
            set { batAmpDigitVar = value; OnPropertyChanged(new PropertyChangedEventArgs("BatAmpDigitVar")); }
        }
        private DigitVar batCurCapDigitVar;
        public DigitVar BatCurCapDigitVar
        {
            get { return batCurCapDigitVar; }
            set { batCurCapDigitVar = value; OnPropertyChanged(new PropertyChangedEventArgs("BatCurCapDigitVar")); }
        }
        private DigitVar batAllCapDigitVar;
        public DigitVar BatAllCapDigitVar
        {
            get { return batAllCapDigitVar; }
            set { batAllCapDigitVar = value; OnPropertyChanged(new PropertyChangedEventArgs("BatAllCapDigitVar")); }
        }
        private DigitVar cellMaxVoltDigit;
        public DigitVar CellMaxVoltDigit
        {
            get { return cellMaxVoltDigit; }
            set { cellMaxVoltDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("CellMaxVoltDigit")); }
        }
        private DigitVar cellAvrVoltDigit;
        public DigitVar CellAvrVoltDigit
        {
            get { return cellAvrVoltDigit; }
            set { cellAvrVoltDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("CellAvrVoltDigit")); }
        }
        private DigitVar cellMinVoltDigit;
        public DigitVar CellMinVoltDigit
        {
            get { return cellMinVoltDigit; }
            set { cellMinVoltDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("CellMinVoltDigit")); }
        }
        private DigitVar envirTmprDigit;
        public DigitVar EnvirTmprDigit
        {
            get { return envirTmprDigit; }
            set { envirTmprDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("EnvirTmprDigit")); }
        }
        private DigitVar powerTmprDigit;
        public DigitVar PowerTmprDigit
        {
            get { return powerTmprDigit; }
            set { powerTmprDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("PowerTmprDigit")); }
        }
        private DigitVar cyclesDigit;
        public DigitVar CyclesDigit
        {
            get { return cyclesDigit; }
            set { cyclesDigit = value; OnPropertyChanged(new PropertyChangedEventArgs("CyclesDigit")); }
        }

        /// <summary>
        /// Saving a recording is allowed only when at least one sample exists and recording has
        /// stopped. This setter and the DigitRecordCount setter both recompute the flag, so the
        /// result is right whichever of the two changes last. Example: with a count of 5, setting
        /// this to false enables saving; setting it to true disables saving again.
        /// </summary>
        private bool digitReocrding = false;
        public bool DigitReocrding
        {
            get { return digitReocrding; }
            set {
                digitReocrding = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DigitReocrding"));
                if (digitRecordCount > 0 && (!digitReocrding))
                    DigitReocrdSaveEnable = true; else DigitReocrdSaveEnable = false;
            }
        }
        /// <summary>
        /// A count of 0 always disables saving, even when recording is off, so an empty record can
        /// never be offered for saving.
        /// </summary>
        private int digitRecordCount = 0;
        public int DigitRecordCount
        {
            get { return digitRecordCount; }
            set {
                digitRecordCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DigitRecordCount"));
                if (digitRecordCount > 0 && (!digitReocrding)) 
                    DigitReocrdSaveEnable = true; else DigitReocrdSaveEnable = false;
            }
        }
        /// <summary>
        /// The flag can also be set directly, but the next change to DigitReocrding or
        /// DigitRecordCount overwrites it with the computed value.
        /// </summary>
        private bool digitReocrdSaveEnable = false;
        public bool DigitReocrdSaveEnable
        {
            get { return digitReocrdSaveEnable; }
            set { digitReocrdSaveEnable = value; OnPropertyChanged(new PropertyChangedEventArgs("DigitReocrdSaveEnable")); }
        }

        private string digitRecordSyncFileName = string.Empty;
        public string DigitRecordSyncFileName
        {
            get { return digitRecordSyncFileName; }
            set { digitRecordSyncFileName = value; OnPropertyChanged(new PropertyChangedEventArgs("DigitRecordSyncFileName")); }
        }

        /// <summary>
        /// The refresh mode defaults to the enum member 交错. No setter here links it to FreshDuty or
        /// the scan mask.
        /// </summary>
        private RemoteFreshMode freshMode = RemoteFreshMode.交错;
        public RemoteFreshMode FreshMode
        {
            get { return freshMode; }
            set { freshMode = value; OnPropertyChanged(new PropertyChangedEventArgs("FreshMode")); }
        }
        private int freshDuty = 3;
        /// <summary>
        /// FreshDutyTimeSpan is a public field derived from FreshDuty and raises no event of its
        /// own. It starts at one second and is recomputed only when the FreshDuty setter runs,
        /// directly or through PacksScanFlag, so the default freshDuty of 3 is not reflected in it
        /// until then.
        /// </summary>
        public System.TimeSpan FreshDutyTimeSpan = new System.TimeSpan(0, 0, 1);
        public int FreshDuty
        {
            get { return freshDuty; }
            set
            {
                freshDuty = value;

                // FreshDuty is in seconds. The whole cycle, in milliseconds, is shared equally
                // among the packs whose bits are set in PacksScanFlag.
                int intervalTime = freshDuty * 1000;
                
                int onlinePackCnt = getOnlinePackCnt();

                // Integer division drops the remainder: 3000 ms over 7 packs gives 428 ms each, so
                // a full cycle takes 2996 ms. getOnlinePackCnt never returns 0, so this division
                // is always defined.
                int duty = intervalTime / onlinePackCnt;

                int sec = 0;

                // The gap is split into whole seconds and leftover milliseconds for the TimeSpan
                // constructor. For 3000 ms over 2 packs, duty 1500 becomes sec 1 and duty 500,
                // giving 1.5 s. With a single pack, 3000 becomes 3 s and 0 ms. Below 1000 the
                // value passes through as milliseconds only.
                if (duty >= 1000)
                {
                    sec = duty / 1000;
                    duty -= (sec * 1000);
                }
                // The arguments are days, hours, minutes, seconds and milliseconds. A FreshDuty of
                // 0 yields a zero span, and a negative FreshDuty skips the split and gives a
                // negative span.
                FreshDutyTimeSpan = new System.TimeSpan(0, 0, 0, sec, duty);

                // The event is raised only after FreshDutyTimeSpan has been recomputed, so a
                // handler reacting to FreshDuty already sees the new interval.
                OnPropertyChanged(new PropertyChangedEventArgs("FreshDuty"));

            }
        }

        /// <summary>
        /// CurCommPackIndex starts at 1, and curDispPackIndex and reqDispPackIndex below also start
        /// at 1. None of the setters checks the index against TotalPackCnt or the scan mask.
        /// </summary>
        private int curCommPackIndex = 1;
        public int CurCommPackIndex
        {
            get { return curCommPackIndex; }
            set { curCommPackIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("CurCommPackIndex")); }
        }

        private bool dispLoopScan = false;
        public bool DispLoopScan
        {
            get { return dispLoopScan; }
            set { dispLoopScan = value; OnPropertyChanged(new PropertyChangedEventArgs("DispLoopScan")); }
        }

        /// <summary>
        /// A bit mask of the packs to scan. The default 0x01 has one bit set, so the refresh
        /// interval starts out computed for a single pack. Only bits 0 to 15 are counted.
        /// </summary>
        private uint packsScanFlag = 0x01;
        public uint PacksScanFlag
        {
            get { return packsScanFlag; }
            set
            {
                packsScanFlag = value;
                // This self-assignment reruns the FreshDuty setter so that FreshDutyTimeSpan is
                // recalculated for the new number of set bits. It must come after the field update
                // because getOnlinePackCnt reads PacksScanFlag. It also raises a FreshDuty change
                // event before the PacksScanFlag one.
                FreshDuty = FreshDuty;
                OnPropertyChanged(new PropertyChangedEventArgs("PacksScanFlag"));
            }
        }

        private int totalPackCnt = 0;
        public int TotalPackCnt
        {
            get { return totalPackCnt; }
            set { totalPackCnt = value; OnPropertyChanged(new PropertyChangedEventArgs("TotalPackCnt")); }
        }

        /// <summary>
        /// Both headers are read from application resources at construction, under the same
        /// conditions as the protocol name defaults above: Application.Current must exist, and a
        /// missing key gives null.
        /// </summary>
        private string maxVoltCellHeader = (string)Application.Current.Resources["StudioCtrl_MaxVolt"];
        public string MaxVoltCellHeader
        {
            get { return maxVoltCellHeader; }
            set { maxVoltCellHeader = value; OnPropertyChanged(new PropertyChangedEventArgs("MaxVoltCellHeader")); }
        }
        private string minVoltCellHeader = (string)Application.Current.Resources["StudioCtrl_MinVolt"];
        public string MinVoltCellHeader
        {
            get { return minVoltCellHeader; }
            set { minVoltCellHeader = value; OnPropertyChanged(new PropertyChangedEventArgs("MinVoltCellHeader")); }
        }

        /// <summary>
        /// LoopDispDuty is a plain public field with no notification, and nothing in this class
        /// reads it.
        /// </summary>
        public int LoopDispDuty = 4;

        private DigitVar batSOCVar;
        public DigitVar BatSOCVar
        {
            get { return batSOCVar; }
            set { batSOCVar = value; OnPropertyChanged(new PropertyChangedEventArgs("BatSOCVar")); }
        }

        /// <summary>
        /// Counts the set bits in the low 16 bits of PacksScanFlag; bits 16 to 31 are ignored.
        /// Example: 0x0005 gives 2 and 0x000F gives 4. A mask of 0x10000 counts as 0 and is
        /// returned as 1.
        /// </summary>
        int getOnlinePackCnt()
        {
            int packCnt = 0;
            for (int i = 0; i < 16; i++)
            {
                // The cast to uint keeps the comparison in unsigned arithmetic to match
                // PacksScanFlag. With i below 16, the shift never reaches the sign bit.
                if ((PacksScanFlag & (uint)(1 << i)) != 0)
                    packCnt++;
            }
            // With no pack selected the count is raised to 1. This keeps FreshDuty's division by
            // the count defined and makes an empty mask time the cycle as if one pack were online.
            if (packCnt == 0) {
                packCnt = 1;
            }
            return packCnt;
        }
        private float cellVoltDiff = 0;
        public float CellVoltDiff {
            get { return cellVoltDiff; }
            set { cellVoltDiff = value; OnPropertyChanged(new PropertyChangedEventArgs("CellVoltDiff")); }
        }


        /// <summary>
        /// reqDispPackIndex is a plain public field beside CurDispPackIndex, so writing it raises
        /// no event. Any step that copies it into CurDispPackIndex is up to the caller.
        /// </summary>
        public int reqDispPackIndex = 1;
        private int curDispPackIndex = 1;
        public int CurDispPackIndex
        {
            get { return curDispPackIndex; }
            set { curDispPackIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("CurDispPackIndex")); }
        }

        /// <summary>
        /// CurCommPackAdr is a byte, so values wrap or must be cast into the range 0 to 255 by the
        /// caller.
        /// </summary>
        byte curCommPackAdr = 0;
        public byte CurCommPackAdr {
            get { return curCommPackAdr; }
            set { curCommPackAdr = value; OnPropertyChanged(new PropertyChangedEventArgs("CurCommPackAdr"));}
        }

        private string packWorkModeText;
        public string PackWorkModeText
        {
            get { return packWorkModeText; }
            set { packWorkModeText = value; OnPropertyChanged(new PropertyChangedEventArgs("PackWorkModeText")); }
        }

        /// <summary>
        /// The pack SOC starts as NaN rather than 0, so an unset reading can be told apart from a
        /// real zero. The pack cell values that follow start from fixed sample numbers until the
        /// first real values are assigned.
        /// </summary>
        private float packBatterySOC = float.NaN;
        public float PackBatterySOC
        {
            get { return packBatterySOC; }
            set { packBatterySOC = value; OnPropertyChanged(new PropertyChangedEventArgs("PackBatterySOC")); }
        }

        private float packCellMaxVolt = 3.7f;
        public float PackCellMaxVolt {
            get { return packCellMaxVolt; }
            set { packCellMaxVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxVolt")); }
        }
        private int packCellMaxIndex = 1;
        public int PackCellMaxIndex
        {
            get { return packCellMaxIndex; }
            set { packCellMaxIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxIndex")); }
        }

        private float packCellMinVolt = 2.5f;
        public float PackCellMinVolt
        {
            get { return packCellMinVolt; }
            set { packCellMinVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMinVolt")); }
        }
        private int packCellMinIndex = 17;
        public int PackCellMinIndex
        {
            get { return packCellMinIndex; }
            set { packCellMinIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMinIndex")); }
        }

        private float packCellAvrVolt = 3.21f;
        public float PackCellAvrVolt
        {
            get { return packCellAvrVolt; }
            set { packCellAvrVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellAvrVolt")); }
        }
        private int packCellNum = 16;
        public int PackCellNum
        {
            get { return packCellNum; }
            set { packCellNum = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellNum")); }
        }
        private float packCellMaxTmpr = 46.5f;
        public float PackCellMaxTmpr {
            get { return packCellMaxTmpr; }
            set { packCellMaxTmpr = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxTmpr")); }
        }
        private int packCellMaxTmprIndex = 2;

        public int PackCellMaxTmprIndex
        {
            get { return packCellMaxTmprIndex; }
            set { packCellMaxTmprIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("PackCellMaxTmprIndex")); }
        }
        //----------组合参数
        private float groupBatterySOC = float.NaN;
        public float GroupBatterySOC
        {
            get { return groupBatterySOC; }
            set { groupBatterySOC = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupBatterySOC")); }
        }

        /// <summary>
        /// Group capacities start at 0, not NaN, unlike the other group readings, so a zero here
        /// does not by itself mean that no data has arrived.
        /// </summary>
        private float groupCurCapacity = 0;
        public float GroupCurCapacity
        {
            get { return groupCurCapacity; }
            set { groupCurCapacity = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCurCapacity")); }
        }
        private float groupRateCapacity = 0;
        public float GroupRateCapacity
        {
            get { return groupRateCapacity; }
            set { groupRateCapacity = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupRateCapacity")); }
        }
        private float groupBatteryVolt = float.NaN;
        public float GroupBatteryVolt
        {
            get { return groupBatteryVolt; }
            set { groupBatteryVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupBatteryVolt")); }
        }

        private float groupBatteryAmp = float.NaN;
        public float GroupBatteryAmp
        {
            get { return groupBatteryAmp; }
            set { groupBatteryAmp = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupBatteryAmp")); }
        }

        private float groupCellMaxVolt = float.NaN;
        public float GroupCellMaxVolt
        {
            get { return groupCellMaxVolt; }
            set { groupCellMaxVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMaxVolt")); }
        }
        private string groupCellMaxVoltName = "--#--";
        public string GroupCellMaxVoltName
        {
            get { return groupCellMaxVoltName; }
            set { groupCellMaxVoltName = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMaxVoltName")); }
        }

        private float groupCellMinVolt = float.NaN;
        public float GroupCellMinVolt
        {
            get { return groupCellMinVolt; }
            set { groupCellMinVolt = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMinVolt")); }
        }

        private string groupCellMinVoltName = "--#--";
        public string GroupCellMinVoltName
        {
            get { return groupCellMinVoltName; }
            set { groupCellMinVoltName = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMinVoltName")); }
        }
        private float groupCellMaxTmpr = float.NaN;
        public float GroupCellMaxTmpr
        {
            get { return groupCellMaxTmpr; }
            set { groupCellMaxTmpr = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMaxTmpr")); }
        }
        private string groupCellMaxTmprName = "--#--";
        public string GroupCellMaxTmprName
        {
            get { return groupCellMaxTmprName; }
            set { groupCellMaxTmprName = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupCellMaxTmprName")); }
        }

        /// <summary>
        /// The CP_ settings are public fields with no change events. The two type strings start as
        /// null and the two bit-parameter integers start as 0 until they are assigned.
        /// </summary>
        public bool CP_IgnoreCheckRTN = false;
        public bool CP_IgnoreCheckLEN = false;
        public bool CP_IgnoreTeleMeterPackNum = false;
        public bool CP_IgnoreTeleMeterDataFlag = false;
        public string CP_MeterTmprType;
        public string CP_ParaTmprType;
        public int CP_BitParaStartIndex;
        public int CP_BitParaByteNum;

        /// <summary>
        /// A scale of 1.0 leaves capacities unchanged when multiplied by it. The two capacity names
        /// start empty rather than null.
        /// </summary>
        public float CP_CapacityScale = 1.0F;
        public string CP_CurCapacityName = "";
        public string CP_TotalCapacityName = "";

        /// <summary>
        /// The integer, byte and bit parameter counts are independent notifying values. Nothing
        /// here sums them or checks them against CP_BitParaStartIndex or CP_BitParaByteNum.
        /// </summary>
        private int intParaCnt = 0;
        public int IntParaCnt
        {
            get { return intParaCnt; }
            set { intParaCnt = value; OnPropertyChanged(new PropertyChangedEventArgs("IntParaCnt")); }
        }

        private int byteParaCnt = 0;
        public int ByteParaCnt
        {
            get { return byteParaCnt; }
            set { byteParaCnt = value; OnPropertyChanged(new PropertyChangedEventArgs("ByteParaCnt")); }
        }

        private int bitParaCnt = 0;
        public int BitParaCnt
        {
            get { return bitParaCnt; }
            set { bitParaCnt = value; OnPropertyChanged(new PropertyChangedEventArgs("BitParaCnt")); }
        }

        /// <summary>
        /// A ProtocolCommand is created with each instance and replaced only by assigning this
        /// public field; replacing it raises no event.
        /// </summary>
        public ProtocolCommand ProtocolCmd = new ProtocolCommand();





        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event synchronously on the calling thread, with this instance as the sender,
        /// and does nothing when there are no subscribers. Being public, it lets outside code
        /// announce a change for any property name, including the computed link flags.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {

            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #region 软件项目格配置文件

        /// <summary>
        /// Overwrites the value of an existing key in the appSettings section of the executable's
        /// own configuration, then saves only the modified sections.
        /// </summary>
        protected static void ModifyItem(string keyName,string newKeyValue)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key must already exist: the settings indexer returns null for an absent key, and
            // reading Value from that null throws.
            config.AppSettings.Settings[keyName].Value = newKeyValue;
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes later ConfigurationManager.AppSettings reads return the
            // saved value instead of the copy loaded before the save.
            ConfigurationManager.RefreshSection("appSettings");
        }
        /// <summary>
        /// 更新配置文件（key如果存在且值为空则修改，如果不存在则增加，多个对象可以传入List）
        /// </summary>
        public static void UpdateAppSetting(List<KeyValuePair<string, string>> KeyValueConfigurationList)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            KeyValueConfigurationElement target;
            // For each pair: an existing key with an empty value is overwritten, an existing key
            // with a non-empty value is left untouched, and a missing key is added. Example:
            // {"A","1"} where A is absent adds A=1. A later duplicate {"A","2"} in the same list
            // finds A already holding "1" and is skipped, so the first non-empty value wins.
            foreach (KeyValuePair<string, string> item in KeyValueConfigurationList)
            {
                // Each lookup reopens the configuration from disk, so a key added and saved
                // earlier in this same loop is found by a later entry with the same key.
                target = getAppSettingItem(item.Key);
                if (target != null)
                {
                    // A stored value that is not empty is never replaced by this method. Use
                    // setAppSettingItem to overwrite a value regardless of its content.
                    if (string.IsNullOrEmpty(target.Value))
                    {
                        setAppSettingItem(item.Key, item.Value);
                    }
                }
                else
                {
                    // Adding saves at once. Unlike ModifyItem, it does not refresh the appSettings
                    // section afterwards.
                    addAppSettingItem(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Opens a new Configuration on every call and returns the element, or null when the key is
        /// absent. The returned element belongs to that configuration, so changing its Value here
        /// would not be saved.
        /// </summary>
        private static KeyValueConfigurationElement getAppSettingItem(string key)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            return config.AppSettings.Settings[key];
        }

        /// <summary>
        /// The key is added to a freshly opened configuration and saved right away, so each call is
        /// written to disk separately.
        /// </summary>
        private static void addAppSettingItem(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsSection appSettings = config.AppSettings;

            appSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
        }
        
        /// <summary>
        /// A public wrapper around ModifyItem. It always overwrites the value, even one that is not
        /// empty, and has the same rule that the key must already exist.
        /// </summary>
        public static void setAppSettingItem(string key, string value)
        {
            ModifyItem(key, value);
        }

        #endregion
    }

}
