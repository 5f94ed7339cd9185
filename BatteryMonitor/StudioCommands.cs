/*
 * Defines a fixed set of WPF routed commands for the monitor's user interface. Each command is
 * created once in a static field and exposed through a read-only static property. The commands
 * hold no logic of their own. A control raises one, WPF routes it through the element tree, and
 * the CommandBinding that holds the same instance runs the work and decides whether the command
 * can execute. Because bindings match commands by object identity, every binding and every control
 * must get its command from these properties.
 */
using System.Windows.Input;
namespace BatteryMonitor {
  /// <summary>
  /// The class has no access modifier, so it is internal, but XAML and code in the same assembly
  /// can still reach its properties, for example through x:Static.
  /// </summary>
  class StudioCommands {
    /// <summary>
    /// The constructor takes the display text, the command name and the owner type. Here the text
    /// and the name are identical, so a menu item with no header of its own shows the raw name,
    /// such as "LoadProtocol".
    /// </summary>
    static RoutedUICommand loadProtocol = new RoutedUICommand("LoadProtocol", "LoadProtocol", typeof(StudioCommands));
    /// <summary>
    /// The text and name here match the property LoadParamValueFile rather than this field's name.
    /// </summary>
    static RoutedUICommand loadParamFile = new RoutedUICommand("LoadParamValueFile", "LoadParamValueFile", typeof(StudioCommands));
    static RoutedUICommand saveParamFile = new RoutedUICommand("SaveParamFile", "SaveParamFile", typeof(StudioCommands));
    static RoutedUICommand upLoadAllParams = new RoutedUICommand("UpLoadAllParams", "UpLoadAllParams", typeof(StudioCommands));
    static RoutedUICommand downLoadAllParams = new RoutedUICommand("DownLoadAllParams", "DownLoadAllParams", typeof(StudioCommands));
    static RoutedUICommand buildLink = new RoutedUICommand("BuildLink", "BuildLink", typeof(StudioCommands));
    static RoutedUICommand breakLink = new RoutedUICommand("BreakLink", "BreakLink", typeof(StudioCommands));
    static RoutedUICommand manualFlash = new RoutedUICommand("ManualFlash", "ManualFlash", typeof(StudioCommands));
    static RoutedUICommand autoFlash = new RoutedUICommand("AutoFlash", "AutoFlash", typeof(StudioCommands));
    static RoutedUICommand sendTeleCtrl = new RoutedUICommand("SendTeleCtrl", "SendTeleCtrl", typeof(StudioCommands));
    static RoutedUICommand sendOnePara = new RoutedUICommand("SendOnePara", "SendOnePara", typeof(StudioCommands));
    static RoutedUICommand readBoardTime = new RoutedUICommand("ReadBoardTime", "ReadBoardTime", typeof(StudioCommands));
    static RoutedUICommand setBoardTime = new RoutedUICommand("SetBoardTime", "SetBoardTime", typeof(StudioCommands));
    static RoutedUICommand viewHistoryWarn = new RoutedUICommand("ViewHistoryWarn", "ViewHistoryWarn", typeof(StudioCommands));
    static RoutedUICommand sendTeleAdjust = new RoutedUICommand("SendTeleAdjust", "SendTeleAdjust", typeof(StudioCommands));
    static RoutedUICommand teleAdjustManage = new RoutedUICommand("TeleAdjustManage", "TeleAdjustManage", typeof(StudioCommands));
    static RoutedUICommand viewFrameRecord = new RoutedUICommand("ViewFrameRecord", "ViewFrameRecord", typeof(StudioCommands));
    static RoutedUICommand viewDigitRecord = new RoutedUICommand("ViewDigitRecord", "ViewDigitRecord", typeof(StudioCommands));
    /// <summary>
    /// These two commands are a pair for choosing the bus protocol, and each needs its own handler,
    /// because routing never passes one command to another command's binding.
    /// </summary>
    static RoutedUICommand switchCanProtocol = new RoutedUICommand("SwitchCanProtocol", "SwitchCanProtocol", typeof(StudioCommands));
    static RoutedUICommand switchSerialPortProtocol = new RoutedUICommand("SwitchSerialPortProtocol", "SwitchSerialPortProtocol", typeof(StudioCommands));
    /// <summary>
    /// RequestFirstHistoryRecord, RequestNext and RequestAll are separate commands, so a window can
    /// bind them to different handlers and enable each one on its own through CanExecute.
    /// </summary>
    static RoutedUICommand requestFirstHistoryRecord = new RoutedUICommand("RequestFirstHistoryRecord", "RequestFirstHistoryRecord", typeof(StudioCommands));
    static RoutedUICommand requestNext = new RoutedUICommand("RequestNext", "RequestNext", typeof(StudioCommands));
    static RoutedUICommand requestAll = new RoutedUICommand("RequestAll", "RequestAll", typeof(StudioCommands));
    static RoutedUICommand saveAllHistoryRecord = new RoutedUICommand("SaveAllHistoryRecord", "SaveAllHistoryRecord", typeof(StudioCommands));
    /// <summary>
    /// Each getter returns the same instance on every call, so a CommandBinding registered with one
    /// reference catches the command when it is raised through another.
    /// </summary>
    public static RoutedUICommand LoadProtocol {
      get { return loadProtocol; }
    }
    public static RoutedUICommand LoadParamValueFile {
      get { return loadParamFile; }
    }
    public static RoutedUICommand SaveParamFile {
      get { return saveParamFile; }
    }
    public static RoutedUICommand UpLoadAllParams {
      get { return upLoadAllParams; }
    }
    public static RoutedUICommand DownLoadAllParams {
      get { return downLoadAllParams; }
    } //下载所有参数
    public static RoutedUICommand BuildLink {
      get { return buildLink; }
    } //建立连接
    public static RoutedUICommand BreakLink {
      get { return breakLink; }
    }
    public static RoutedUICommand ManualFlash {
      get { return manualFlash; }
    }
    public static RoutedUICommand AutoFlash {
      get { return autoFlash; }
    }
    public static RoutedUICommand SendTeleCtrl {
      get { return sendTeleCtrl; }
    }
    public static RoutedUICommand SendOnePara {
      get { return sendOnePara; }
    }
    public static RoutedUICommand ReadBoardTime {
      get { return readBoardTime; }
    }
    public static RoutedUICommand SetBoardTime {
      get { return setBoardTime; }
    }
    public static RoutedUICommand ViewHistoryWarn {
      get { return viewHistoryWarn; }
    }
    public static RoutedUICommand SendTeleAdjust {
      get { return sendTeleAdjust; }
    }
    public static RoutedUICommand TeleAdjustManage {
      get { return teleAdjustManage; }
    }
    public static RoutedUICommand ViewFrameRecord {
      get { return viewFrameRecord; }
    }
    public static RoutedUICommand ViewDigitRecord {
      get { return viewDigitRecord; }
    }
    public static RoutedUICommand SwitchCanProtocol {
      get { return switchCanProtocol; }
    }
    public static RoutedUICommand SwitchSerialPortProtocol {
      get { return switchSerialPortProtocol; }
    }
    public static RoutedUICommand RequestFirstHistoryRecord {
      get { return requestFirstHistoryRecord; }
    }
    public static RoutedUICommand RequestNext {
      get { return requestNext; }
    }
    public static RoutedUICommand RequestAll {
      get { return requestAll; }
    }
    /// <summary>
    /// If no element on the route binds this command, WPF reports that it cannot execute, and a
    /// button or menu item bound to it is shown disabled.
    /// </summary>
    public static RoutedUICommand SaveAllHistoryRecord {
      get { return saveAllHistoryRecord; }
    }
  }
}
