/*
 * Drives a serial link to battery packs and the screens around it. Every frame goes through Send,
 * which queues it on a task chain, writes it and reads one reply line under a lock on the port,
 * then hands the result back on the window's thread. A protocol XML file defines the meter, state,
 * parameter, adjust and control lists, and the parsers for replies walk those lists in the order
 * the file gave them. A timer polls the packs selected in PacksScanFlag and adds a row to the
 * real-time record table. Dialogs share studioCtrl and the lists, and they send through
 * Dialog_requestSendEvent, with an optional prompt that waits for the reply.
 */
using System;
using FirmwareUpdate.DataFrame;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using BatteryMonitor.Properties;
using DevExpress.Xpf.Core;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace BatteryMonitor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : DXWindow
    {
        #region VarDef

        /// <summary>
        /// Shared state: it is the DataContext and every dialog gets this same instance, so its
        /// properties carry the link, protocol and reply results between screens.
        /// </summary>
        StudioCtrl studioCtrl;
        /// <summary>
        /// Also the lock object, so one frame's write and reply read never interleave with another
        /// frame or with Close.
        /// </summary>
        SerialPort serialPort = new SerialPort();
        /// <summary>
        /// Frames go out one at a time, in the order they were sent; each waits for its reply.
        /// </summary>
        Task sendChain = Task.FromResult(0);
        /// <summary>
        /// The frame most recently passed to Send; OpenPrompt ties the prompt to it, so a prompt
        /// follows whichever frame was queued last before it opened.
        /// </summary>
        DataFrame lastSent;
        /// <summary>
        /// Runs all the time; FlashTimer_Tick decides whether a tick polls anything.
        /// </summary>
        DispatcherTimer flashTimer = new DispatcherTimer();
        /// <summary>
        /// Bit (0 to 15) of the pack polled last; -1 makes the first search start at bit 0, because
        /// (-1 + 1) % 16 = 0.
        /// </summary>
        int pollBit = -1;

        /// <summary>
        /// LoadProtocol replaces these lists with new instances, so a dialog opened earlier keeps
        /// the lists it was given.
        /// </summary>
        List<DigitVar> meterList = new List<DigitVar>();
        List<ProtoclMeterBlock> meterBlocks = new List<ProtoclMeterBlock>();
        List<ProtoclStateBlock> stateBlocks = new List<ProtoclStateBlock>();
        List<StateVar> stateList = new List<StateVar>();
        ObservableCollection<ParaIntVar> intParaList = new ObservableCollection<ParaIntVar>();
        ObservableCollection<ParaBitVar> bitParaList = new ObservableCollection<ParaBitVar>();
        ObservableCollection<ParaIntVar> bitParaGroupList = new ObservableCollection<ParaIntVar>();
        List<ParaIntVar> adjustParaList = new List<ParaIntVar>();
        List<CtrlVar> teleCtrlList = new List<CtrlVar>();
        /// <summary>
        /// Never replaced, only cleared and rebuilt by LoadProtocol, so an open
        /// RealTimeRecordDialog keeps showing the current table.
        /// </summary>
        DataTable realRecordDataTable = new DataTable();
        /// <summary>
        /// Where the current parameter values came from: the upload command's text or the loaded
        /// file's path. It is handed to ParaManageDialog.
        /// </summary>
        string paraSource = string.Empty;

        FrameRecordDialog frameRecordDialog;
        RealTimeRecordDialog realTimeRecordDialog;

        /// <summary>
        /// Prompt state: prompt is set only once the window has loaded, promptFrame is the frame
        /// whose reply ends it, and promptError with promptAnswered keep a reply that arrives
        /// before the window has loaded.
        /// </summary>
        TransitionWindow prompt;
        DataFrame promptFrame;
        string promptError;
        bool promptAnswered;

        #endregion

        public MainWindow()
        {
            InitializeComponent();
            studioCtrl = new StudioCtrl();
            DataContext = studioCtrl;
            // Column order must match the values LogFrame adds: time, direction, comment, frame
            // text.
            studioCtrl.FrameRecordTable.Columns.Add("Time");
            studioCtrl.FrameRecordTable.Columns.Add("Direction");
            studioCtrl.FrameRecordTable.Columns.Add("Comment");
            studioCtrl.FrameRecordTable.Columns.Add("Frame");

            portComb.ItemsSource = SerialPort.GetPortNames();
            portComb.SelectedItem = Settings.Default.PortName;
            baudComb.ItemsSource = new[] { 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
            baudComb.SelectedItem = Settings.Default.BaudRate;

            // The interval follows FreshDuty through the PropertyChanged handler below, so a
            // changed duty applies from the next tick.
            flashTimer.Interval = studioCtrl.FreshDutyTimeSpan;
            flashTimer.Tick += FlashTimer_Tick;
            studioCtrl.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "FreshDuty") flashTimer.Interval = studioCtrl.FreshDutyTimeSpan;
            };
            flashTimer.Start();
        }

        /// <summary>
        /// Looks the key up in the merged language dictionary that I18N loads; a missing key gives
        /// null, and a non-string resource makes the cast throw.
        /// </summary>
        private static string Res(string key)
        {
            return (string)Application.Current.Resources[key];
        }

        #region Link

        private void PortComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (portComb.SelectedItem == null) return;
            // Remembered in the settings, and BuildLink_Executed reads the port name from there.
            Settings.Default.PortName = (string)portComb.SelectedItem;
            studioCtrl.CommPortSelected = true;
        }

        private void BaudComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (baudComb.SelectedItem != null) Settings.Default.BaudRate = (int)baudComb.SelectedItem;
        }

        private void BuildLink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A link can be built only with a port chosen and no link active or in progress.
            e.CanExecute = studioCtrl.CommPortSelected && studioCtrl.LinkOff;
        }

        private void LinkOn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = studioCtrl.LinkOn;
        }

        private void LinkOnAndProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands that exchange protocol data need both a live link and a loaded protocol.
            e.CanExecute = studioCtrl.LinkOn && studioCtrl.ProtocolLoaded;
        }

        private void Protocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = studioCtrl.ProtocolLoaded;
        }

        /// <summary>
        /// Opens the port, then asks the battery for its protocol version: the reply's VER is the
        /// VER of every later frame.
        /// </summary>
        private void BuildLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                serialPort.PortName = Settings.Default.PortName;
                serialPort.BaudRate = Settings.Default.BaudRate;
                // Bounds how long Send waits for a reply's terminating carriage return before the
                // read fails with a timeout.
                serialPort.ReadTimeout = 1000;
                serialPort.Open();
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, serialPort.PortName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            studioCtrl.LinkStatus = LinkStatusEnum.LINKING;
            // The request uses whatever RemoteProtocolVer holds now; the reply sets the value that
            // later frames use.
            DataFrame frame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_ProtocolVer, studioCtrl.CurDispPackIndex);
            frame.Comment = StudioCommands.BuildLink.Text;
            Send(frame, (reply, error) =>
            {
                // For a protocol-version request, Send passes the reply on even when its CID2 is
                // an error code, so any answer builds the link. Only no answer or a failed read
                // closes the port.
                if (reply != null)
                {
                    studioCtrl.RemoteProtocolVer = reply.VER;
                    studioCtrl.LinkStatus = LinkStatusEnum.LINK_ON;
                }
                else
                {
                    serialPort.Close();
                    studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
                    DXMessageBox.Show(error, frame.Comment, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
        }

        private void BreakLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            studioCtrl.LinkStatus = LinkStatusEnum.BREAKING;
            // Waits for a frame in progress to finish its write and read before closing; frames
            // still queued then fail with the port's error.
            lock (serialPort)
            {
                serialPort.Close();
            }
            studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
        }

        /// <summary>
        /// Sends the frame after those already waiting and hands its reply, or null and the error,
        /// to onReply on the window's thread. A reply whose CID2 is not 0 fails with its return
        /// message, as does no reply within the port's read timeout.
        /// </summary>
        private void Send(DataFrame request, Action<DataFrame, string> onReply)
        {
            // Logged when queued, so the log can show a request well before its reply.
            LogFrame(request);
            lastSent = request;
            // ContinueWith runs after the previous link whatever its outcome, and all exceptions
            // are caught inside, so one failed frame does not stop the ones after it.
            sendChain = sendChain.ContinueWith(_ =>
            {
                DataFrame reply = null;
                string error = null;
                try
                {
                    lock (serialPort)
                    {
                        // Drops bytes left over, such as a late answer to an earlier frame that
                        // timed out, so they are not read as this frame's reply.
                        serialPort.DiscardInBuffer();
                        serialPort.Write(request.ToTxdString());
                        // ReadTo removes the terminator, so it is added back before parsing. A
                        // timeout or a parse failure becomes the error text.
                        reply = DataFrame.Parse(serialPort.ReadTo("\r") + "\r");
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                // The reply is handled on the window's thread. The chain link ends once this is
                // queued, so the next frame can go out before this callback runs. Callbacks are
                // queued in send order.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (reply != null)
                    {
                        // The reply takes the request's comment so both rows in the log carry the
                        // same label.
                        reply.Comment = request.Comment;
                        LogFrame(reply);
                        // In a reply, CID2 holds the return code; any value other than RTN_NoneErr
                        // turns into an error even though a frame arrived.
                        if (reply.CID2 != DataFrame.RTN_NoneErr)
                            error = DataFrame.GetReturnMessage(reply.CID2);
                    }
                    // The status bar shows the last exchange: the error text, or the no-error
                    // message.
                    studioCtrl.CommStateStr = error ?? DataFrame.GetReturnMessage(DataFrame.RTN_NoneErr);
                    // For example, a reply with an error code gives onReply (null, message),
                    // except for the protocol-version request, which gets (reply, message).
                    onReply(error == null || request.CID2 == studioCtrl.ProtocolCmd.CID2_ProtocolVer ? reply : null, error);
                    // Called for every frame; PromptAnswer ignores all frames except the one the
                    // open prompt follows.
                    PromptAnswer(request, error);
                }));
            });
        }

        private void LogFrame(DataFrame frame)
        {
            if (!studioCtrl.LogFrameEnable) return;
            // Hex or ASCII is chosen when the row is added, so changing IsHexDisplay does not
            // rewrite rows already logged.
            studioCtrl.FrameRecordTable.Rows.Add(DateTime.Now.ToString("HH:mm:ss.fff"), frame.Direction, frame.Comment,
                studioCtrl.IsHexDisplay ? frame.ToViewHexString() : frame.ToViewAscString());
        }

        /// <summary>
        /// A dialog's request: the replies that screens show are kept on studioCtrl.
        /// </summary>
        private void Dialog_requestSendEvent(object sender, RequestSendEventArgs e)
        {
            DataFrame request = e.FrameToSend;
            ProtocolCommand cmd = studioCtrl.ProtocolCmd;
            Send(request, (reply, error) =>
            {
                // A failed exchange leaves the stored values as they were.
                if (reply == null) return;
                // GetSN and ScheduleRecord share CID2 0xA2; only the serial number request has no INFO.
                if (request.CID2 == cmd.CID2_GetSN && request.LENGTH == 0)
                    studioCtrl.BoardSN = reply.LENGTH > 0 ? reply.GetText().TrimEnd(' ') : string.Empty;
                else if (request.CID2 == cmd.CID2_GetBatSN)
                    studioCtrl.BatSN = reply.LENGTH > 0 ? reply.GetText().TrimEnd(' ') : string.Empty;
                else if (request.CID2 == cmd.CID2_GetTime)
                    studioCtrl.BoardDateTimeStr = reply.GetDateTime(0, 7).ToString("yyyy-MM-dd HH:mm:ss");
            });
        }

        /// <summary>
        /// Shows the prompt for the frame just sent until its reply is handled.
        /// </summary>
        private void OpenPrompt(string comment)
        {
            TransitionWindow window = new TransitionWindow(25, 200, false);
            // The prompt belongs to the active window, usually the dialog that sent the frame, and
            // falls back to this window.
            window.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? this;
            window.OperationText = comment;
            promptFrame = lastSent;
            // Clears the answer left from an earlier prompt so it is not shown as this frame's
            // result.
            promptAnswered = false;
            // The prompt's timer exists only after its own Loaded handler, so the result waits
            // for it.
            window.Loaded += delegate
            {
                prompt = window;
                if (promptAnswered) ShowPromptResult();
            };
            // ShowDialog runs a nested message loop, so the reply callback queued by Send can run
            // while the prompt is open.
            window.ShowDialog();
            // Cleared after close so a later reply cannot touch a closed window.
            prompt = null;
            promptFrame = null;
        }

        private void PromptAnswer(DataFrame request, string error)
        {
            if (request != promptFrame) return;
            promptError = error;
            promptAnswered = true;
            // If the window has not loaded yet, the result waits in the fields until its Loaded
            // handler shows it.
            if (prompt != null) ShowPromptResult();
        }

        private void ShowPromptResult()
        {
            if (promptError != null) prompt.ErrMsg = promptError;
            // Result true means the exchange succeeded; ErrMsg is set only on failure.
            prompt.Result = promptError == null;
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Makes this window the owner and returns the same dialog so it can be used in one
        /// expression.
        /// </summary>
        private T Join<T>(T dialog) where T : Window
        {
            dialog.Owner = this;
            return dialog;
        }

        private void TeleAdjustManage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog gets the current list instances and sends through this window, so its
            // frames queue behind polling frames.
            AdjustDialog dialog = Join(new AdjustDialog());
            dialog.studioCtrl = studioCtrl;
            dialog.adjustParaList = adjustParaList;
            dialog.teleCtrlList = teleCtrlList;
            dialog.requestSendEvent += Dialog_requestSendEvent;
            dialog.openPromptDialogEvent += OpenPrompt;
            dialog.ShowDialog();
        }

        private void ParaManage_Click(object sender, RoutedEventArgs e)
        {
            ParaManageDialog dialog = Join(new ParaManageDialog());
            dialog.intParaList = intParaList;
            dialog.bitParaList = bitParaList;
            dialog.bitParaGroupList = bitParaGroupList;
            dialog.paraSource = paraSource;
            dialog.studioCtrl = studioCtrl;
            dialog.requestSendEvent += Dialog_requestSendEvent;
            dialog.openPromptDialogEvent += OpenPrompt;
            dialog.ShowDialog();
        }

        private void SNSetting_Click(object sender, RoutedEventArgs e)
        {
            SNSettingDialog dialog = Join(new SNSettingDialog());
            dialog.studioCtrl = studioCtrl;
            dialog.requestSendEvent += Dialog_requestSendEvent;
            dialog.openPromptDialogEvent += OpenPrompt;
            dialog.ShowDialog();
        }

        private void RemoteSchedule_Click(object sender, RoutedEventArgs e)
        {
            RemoteScheduleDialog dialog = Join(new RemoteScheduleDialog());
            dialog.studioCtrl = studioCtrl;
            dialog.requestSendEvent += Dialog_requestSendEvent;
            dialog.openPromptDialogEvent += OpenPrompt;
            dialog.ShowDialog();
        }

        private void ViewFrameRecord_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only one non-modal instance exists; requestClose clears the field so the next
            // command opens a new one, otherwise the existing one is brought to the front.
            if (frameRecordDialog == null)
            {
                frameRecordDialog = Join(new FrameRecordDialog());
                frameRecordDialog.studioCtrl = studioCtrl;
                frameRecordDialog.requestClose += s => frameRecordDialog = null;
                frameRecordDialog.Show();
            }
            frameRecordDialog.Activate();
        }

        private void ViewDigitRecord_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (realTimeRecordDialog == null)
            {
                realTimeRecordDialog = Join(new RealTimeRecordDialog());
                realTimeRecordDialog.studioCtrl = studioCtrl;
                // Shares the meter definitions and the record table, so rows added by polling
                // appear in the open dialog.
                realTimeRecordDialog.realRecordDataDefList = meterList;
                realTimeRecordDialog.realRecordDataTable = realRecordDataTable;
                realTimeRecordDialog.commandRequest += (s, cmdType) =>
                {
                    // Clearing the field on "Closed" lets the next command create a new dialog.
                    if (cmdType == "Closed") realTimeRecordDialog = null;
                };
                realTimeRecordDialog.Show();
            }
            realTimeRecordDialog.Activate();
        }

        #endregion

        #region Administrator

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            string userName = Interaction.InputBox(Res("LoginForm_EnterUserName"), Res("LoginForm_MessgeBoxTitle"));
            string password = Interaction.InputBox(Res("LoginForm_EnterPassword"), Res("LoginForm_MessgeBoxTitle"));
            // Both inputs must match the appSettings UserName and Password exactly, as an ordinal,
            // case-sensitive string comparison.
            if (userName == ConfigurationManager.AppSettings["UserName"] && password == ConfigurationManager.AppSettings["Password"])
            {
                studioCtrl.Login = true;
                studioCtrl.Administor = true;
                studioCtrl.Gudest = false;
            }
            else
            {
                DXMessageBox.Show(Res("LoginForm_ErrorTips"), Res("LoginForm_MessgeBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            studioCtrl.Login = false;
            studioCtrl.Administor = false;
            studioCtrl.Gudest = true;
        }

        private void UpdUserInfo_Click(object sender, RoutedEventArgs e)
        {
            Join(new UpdUserInfo()).ShowDialog();
        }

        private void UpdSnNumber_Click(object sender, RoutedEventArgs e)
        {
            Join(new UpdSnNumber()).ShowDialog();
        }

        #endregion

        #region Protocol and parameters

        private static string Attr(XmlElement node, string name)
        {
            // GetAttribute returns an empty string for an absent attribute, so callers see "" and
            // not null.
            return node.GetAttribute(name);
        }

        private static decimal Number(XmlElement node, string name)
        {
            // The invariant culture makes "0.1" parse the same on every system locale. An absent
            // attribute gives "" and a FormatException, which LoadProtocol_Executed shows.
            return decimal.Parse(node.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        private static ParaIntVar ParaFrom(XmlElement node)
        {
            ParaIntVar para = new ParaIntVar();
            para.ParaIndex = (int)Number(node, "index");
            para.VarName = Attr(node, "name");
            para.VarUnit = Attr(node, "unit");
            // Without a scale attribute the raw value is used unchanged (scale 1).
            para.VarScale = node.HasAttribute("scale") ? Number(node, "scale") : 1m;
            return para;
        }

        private void LoadProtocol_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Protocol (*.xml)|*.xml";
            // Starts in the Protocol folder beside the executable.
            dlg.InitialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Protocol");
            if (dlg.ShowDialog() != true) return;
            try
            {
                LoadProtocol(dlg.FileName);
            }
            catch (Exception ex)
            {
                // Commands that need a protocol are disabled after any error while reading the
                // file.
                studioCtrl.ProtocolLoaded = false;
                DXMessageBox.Show(ex.Message, dlg.SafeFileName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads a protocol file: its names and types, the TeleMeter and TeleState layouts, the
        /// parameters (int, then byte, then bit groups), the adjust parameters and the controls.
        /// </summary>
        private void LoadProtocol(string fileName)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(fileName);
            XmlElement root = xDoc.DocumentElement;

            // New instances, not cleared ones, so lists already held by open dialogs are left
            // untouched.
            meterList = new List<DigitVar>();
            meterBlocks = new List<ProtoclMeterBlock>();
            stateBlocks = new List<ProtoclStateBlock>();
            stateList = new List<StateVar>();
            intParaList = new ObservableCollection<ParaIntVar>();
            bitParaList = new ObservableCollection<ParaBitVar>();
            bitParaGroupList = new ObservableCollection<ParaIntVar>();
            adjustParaList = new List<ParaIntVar>();
            teleCtrlList = new List<CtrlVar>();
            studioCtrl.NormalStateListBox = new ObservableCollection<StateVar>();
            studioCtrl.WarnAndProtectStateListBox = new ObservableCollection<StateVar>();

            // Meter order in the file is the index that meter blocks' start values and the record
            // columns refer to.
            foreach (XmlElement node in root.SelectNodes("meter"))
                meterList.Add(new DigitVar { VarName = Attr(node, "name"), VarUnit = Attr(node, "unit"), VarScale = (float)Number(node, "scale") });
            foreach (XmlElement node in root.SelectNodes("meterBlock"))
                meterBlocks.Add(new ProtoclMeterBlock(Attr(node, "name"), bool.Parse(Attr(node, "numField")),
                    (int)Number(node, "num"), Attr(node, "type"), (int)Number(node, "start")));
            foreach (XmlElement node in root.SelectNodes("stateBlock"))
            {
                ProtoclStateBlock block = new ProtoclStateBlock(Attr(node, "name"), bool.Parse(Attr(node, "numField")),
                    (int)Number(node, "byteNum"), Attr(node, "signalType"));
                stateBlocks.Add(block);
                // One StateVar per state byte, in the order ApplyState reads them. For example, a
                // block named "Cell" with byteNum 3 gives Cell1, Cell2 and Cell3; with byteNum 1
                // it is just "Cell".
                for (int i = 0; i < block.ByteNum; i++)
                {
                    StateVar state = new StateVar();
                    state.StateName = block.ByteNum == 1 ? block.Name : string.Format("{0}{1}", block.Name, i + 1);
                    state.SignalType = block.SignalType;
                    stateList.Add(state);
                    // Warn and Protect states go to the list that AddRecordRow uses to fill the
                    // warning column.
                    if (block.SignalType == "Warn" || block.SignalType == "Protect")
                        studioCtrl.WarnAndProtectStateListBox.Add(state);
                    else
                        studioCtrl.NormalStateListBox.Add(state);
                }
            }
            // Int and byte parameters share one list, ints first. For example, 20 intPara and 5
            // bytePara give IntParaCnt 20 and ByteParaCnt 5, with the byte parameters at indexes
            // 20 to 24, which is where ApplyAllParas writes them.
            foreach (XmlElement node in root.SelectNodes("intPara"))
                intParaList.Add(ParaFrom(node));
            studioCtrl.IntParaCnt = intParaList.Count;
            foreach (XmlElement node in root.SelectNodes("bytePara"))
                intParaList.Add(ParaFrom(node));
            studioCtrl.ByteParaCnt = intParaList.Count - studioCtrl.IntParaCnt;
            foreach (XmlElement node in root.SelectNodes("bitGroup"))
            {
                ParaIntVar group = ParaFrom(node);
                bitParaGroupList.Add(group);
                foreach (XmlElement bit in node.SelectNodes("bit"))
                    bitParaList.Add(new ParaBitVar { VarName = Attr(bit, "name"), BitIndex = (int)Number(bit, "index"), GroupParaVar = group });
            }
            studioCtrl.BitParaCnt = bitParaList.Count;
            foreach (XmlElement node in root.SelectNodes("adjust"))
                adjustParaList.Add(ParaFrom(node));
            foreach (XmlElement node in root.SelectNodes("ctrl"))
                teleCtrlList.Add(new CtrlVar { CtrlName = Attr(node, "name"), CtrlType = Attr(node, "type"),
                    ByteIndex = (int)Number(node, "byte"), BitIndex = (int)Number(node, "bit") });

            studioCtrl.CP_ParaTmprType = Attr(root, "paraTmprType");
            studioCtrl.CP_MeterTmprType = Attr(root, "meterTmprType");
            studioCtrl.CP_BitParaStartIndex = (int)Number(root, "bitParaStartIndex");
            studioCtrl.CP_BitParaByteNum = (int)Number(root, "bitParaByteNum");
            // A new collection holding the same DigitVar objects, so values set by ApplyMeter show
            // there as well.
            studioCtrl.OtherDataList = new ObservableCollection<DigitVar>(meterList);

            realRecordDataTable.Rows.Clear();
            // Columns 0 to 5 are fixed and the meter columns follow in meterList order;
            // AddRecordRow fills them by these positions. The date and time columns both hold the
            // same DateTime.
            realRecordDataTable.Columns.Clear();
            realRecordDataTable.Columns.Add(Res("RealTimeForm_Num"), typeof(int));
            realRecordDataTable.Columns.Add("Pack#", typeof(int));
            realRecordDataTable.Columns.Add(Res("RealTimeForm_Date"), typeof(DateTime));
            realRecordDataTable.Columns.Add(Res("RealTimeForm_Time"), typeof(DateTime));
            realRecordDataTable.Columns.Add(Res("RealTimeForm_Mode"), typeof(string));
            realRecordDataTable.Columns.Add(Res("RealTimeForm_Warn"), typeof(string));
            foreach (DigitVar dv in meterList)
                realRecordDataTable.Columns.Add(string.Format("{0}({1})", dv.VarName, dv.VarUnit), typeof(float));
            studioCtrl.DigitRecordCount = 0;

            studioCtrl.HostProtocolFileName = Path.GetFileName(fileName);
            studioCtrl.HostProtocolName = Attr(root, "name");
            studioCtrl.HostProtocolVerStr = Attr(root, "version");
            // The new parameter lists have no values yet, so commands that need loaded parameters
            // wait for an upload or a file.
            studioCtrl.ParamLoaded = false;
            studioCtrl.ProtocolLoaded = true;
        }

        /// <summary>
        /// GetAllParas for the displayed pack; the reply has the layout SetAllParamsFrame sends.
        /// </summary>
        private void UpLoadAllParams_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The INFO is a single byte holding the pack index.
            DataFrame frame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetAllParas, studioCtrl.CurDispPackIndex,
                new ParaInfo { ByteNum = 1, Value = studioCtrl.CurDispPackIndex });
            frame.Comment = StudioCommands.UpLoadAllParams.Text;
            ProgressDialog progress = Join(new ProgressDialog(10, 500, true));
            progress.TypeMsg = frame.Comment;
            // The reply can arrive before the progress window has loaded, or after the user
            // cancelled, so these flags decide when the result is shown.
            bool cancelled = false, loaded = false, answered = false;
            string answerError = null;
            Action finish = () =>
            {
                progress.Result = answerError == null;
                if (answerError != null) progress.ResultMsg = answerError;
            };
            progress.userCancelEvent += s => cancelled = true;
            progress.Loaded += delegate
            {
                loaded = true;
                if (answered) finish();
            };
            studioCtrl.UploadingAllParas = true;
            Send(frame, (reply, error) =>
            {
                studioCtrl.UploadingAllParas = false;
                // After a cancel the reply is dropped, but the uploading flag is still cleared.
                if (cancelled) return;
                if (reply != null) ApplyAllParas(reply);
                answerError = error;
                answered = true;
                // Nothing is shown if the progress window has already closed.
                if (loaded && progress.IsVisible) finish();
            });
            progress.ShowDialog();
        }

        private void ApplyAllParas(DataFrame reply)
        {
            // INFO byte 0 is not read. For example, with 2 ints and 1 byte parameter: the count 2
            // is at byte 1, the ints at 2-3 and 4-5, the count 1 at byte 6, its value at 7, the
            // group count at 8, the groups after it, and then the 10-character module name.
            int loc = 1;
            int intCnt = reply.GetByteData(loc++);
            for (int i = 0; i < intCnt; i++, loc += 2)
                intParaList[i].SetRaw(reply.GetIntData(loc, 2), studioCtrl.CP_ParaTmprType);
            int byteCnt = reply.GetByteData(loc++);
            for (int i = 0; i < byteCnt; i++)
                intParaList[intCnt + i].SetRaw(reply.GetByteData(loc++), studioCtrl.CP_ParaTmprType);
            int groupCnt = reply.GetByteData(loc++);
            for (int i = 0; i < groupCnt; i++)
                bitParaGroupList[i].GroupData = reply.GetByteData(loc++);
            studioCtrl.ParaModualName = reply.GetTextData(loc, 10).TrimEnd(' ');
            // The reply's counts replace the ones LoadProtocol set.
            studioCtrl.IntParaCnt = intCnt;
            studioCtrl.ByteParaCnt = byteCnt;
            paraSource = StudioCommands.UpLoadAllParams.Text;
            studioCtrl.ParamLoaded = true;
        }

        /// <summary>
        /// Reads back the file ParaManageDialog.SaveParamFile writes: values and bit groups by name,
        /// and the module name.
        /// </summary>
        private void LoadParamValueFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = Res("ParaManageForm_FileFilter");
            if (dlg.ShowDialog() != true) return;
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(dlg.FileName);
            XmlElement root = xDoc.DocumentElement;
            studioCtrl.ParaModualName = root.SelectSingleNode("modualName").InnerText;
            foreach (XmlElement node in root.SelectNodes("parameter"))
            {
                // Entries are matched by parameter name; names not found in the loaded lists are
                // skipped.
                ParaIntVar para = intParaList.FirstOrDefault(p => p.VarName == node["Name"].InnerText);
                // Parsed with the current culture, unlike the protocol file.
                if (para != null) para.VarValue = decimal.Parse(node["Value"].InnerText);
            }
            foreach (XmlElement node in root.SelectNodes("param_bit_group"))
            {
                ParaIntVar group = bitParaGroupList.FirstOrDefault(p => p.VarName == node["Name"].InnerText);
                // Bit-group values are hexadecimal text; for example, "1A" gives 26.
                if (group != null) group.GroupData = Convert.ToInt32(node["Value"].InnerText, 16);
            }
            paraSource = dlg.FileName;
            studioCtrl.ParamLoaded = true;
        }

        #endregion

        #region Polling

        private void AutoFlash_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            studioCtrl.AutoFlash = !studioCtrl.AutoFlash;
        }

        private void ManualFlash_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Poll(studioCtrl.CurDispPackIndex);
        }

        /// <summary>
        /// Asks the next pack selected in PacksScanFlag, once the frames before have been answered.
        /// </summary>
        private void FlashTimer_Tick(object sender, EventArgs e)
        {
            // A tick does nothing while any frame is still queued or in transit, so polls do not
            // pile up behind slow replies.
            if (!studioCtrl.AutoFlash || !studioCtrl.LinkOn || !studioCtrl.ProtocolLoaded || !sendChain.IsCompleted) return;
            for (int i = 1; i <= 16; i++)
            {
                // Round-robin from the bit after the last one polled. For example, with pollBit 3
                // and bits 1 and 5 set: bit 4 is clear, bit 5 is set, so pack 6 is polled. On the
                // next tick bits 6 to 15 and then 0 are clear, and bit 1 polls pack 2. With no bit
                // set, nothing is sent.
                int bit = (pollBit + i) % 16;
                if ((studioCtrl.PacksScanFlag & (1u << bit)) != 0)
                {
                    pollBit = bit;
                    Poll(bit + 1);
                    return;
                }
            }
        }

        /// <summary>
        /// TeleMeter, then TeleState, for the pack at this address; its record number is address - 1,
        /// its bit in PacksScanFlag. The record row is added once both replies have been applied.
        /// </summary>
        private void Poll(int address)
        {
            studioCtrl.CurCommPackIndex = address;
            // Both frames carry the same one-byte INFO with the address.
            ParaInfo pack = new ParaInfo { ByteNum = 1, Value = address };
            DataFrame meter = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_TeleMeter, address, pack);
            // The meter callback runs before the state callback because callbacks are queued in
            // send order.
            bool metered = false;
            Send(meter, (reply, error) =>
            {
                if (reply != null) { ApplyMeter(reply); metered = true; }
            });
            DataFrame state = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_TeleState, address, pack);
            Send(state, (reply, error) =>
            {
                if (reply != null) ApplyState(reply);
                // A record row needs both replies. For example, address 1 is record pack 0.
                if (reply != null && metered) AddRecordRow(address - 1);
            });
        }

        /// <summary>
        /// Each meter block gives MeterNum values of two bytes (after a count byte when
        /// NumFieldEnable) for the meters from MeterStart; "Cur" values are signed and "Tmpr"
        /// values are turned from CP_MeterTmprType into the meter's unit.
        /// </summary>
        private void ApplyMeter(DataFrame reply)
        {
            // Blocks are read back to back in protocol order; loc is the INFO byte offset.
            int loc = 0;
            foreach (ProtoclMeterBlock block in meterBlocks)
            {
                int count = block.MeterNum;
                // For example, a block with MeterNum 4 whose count byte is 3 reads three values
                // from bytes 1 to 6; a count above MeterNum is cut to MeterNum.
                if (block.NumFieldEnable) count = Math.Min(reply.GetByteData(loc++), block.MeterNum);
                for (int i = 0; i < count; i++, loc += 2)
                {
                    DigitVar dv = meterList[block.MeterStart + i];
                    int raw = reply.GetIntData(loc, 2);
                    // Casting to short makes the two bytes signed: raw 0xFFF6 (65526) becomes -10.
                    if (block.MeterType == "Cur") raw = (short)raw;
                    // For example, raw 1234 with scale 0.01 gives 12.34.
                    float value = raw * dv.VarScale;
                    if (block.MeterType == "Tmpr")
                        value = Temperature.Get(dv.VarUnit, value, studioCtrl.CP_MeterTmprType);
                    dv.VarValue = value;
                }
            }
        }

        /// <summary>
        /// Each state block gives ByteNum state bytes (after a count byte when NumFieldEnable); a
        /// "Mode" block is the work mode.
        /// </summary>
        private void ApplyState(DataFrame reply)
        {
            int loc = 0, index = 0;
            foreach (ProtoclStateBlock block in stateBlocks)
            {
                // The count byte is skipped and not used; ByteNum bytes are always read.
                if (block.NumFieldEnable) loc++;
                for (int i = 0; i < block.ByteNum; i++)
                {
                    // stateList holds the states in the order LoadProtocol created them, so index
                    // walks it in step with the blocks.
                    StateVar state = stateList[index++];
                    state.StateValue = reply.GetByteData(loc++);
                    // The mode is shown as the state byte's decimal value.
                    if (block.SignalType == "Mode") studioCtrl.WorkModeText = state.StateValue.ToString();
                }
            }
        }

        /// <summary>
        /// One row of the real-time record; while recording it is also appended to the pack's file
        /// in the layout of RealTimeRecordDialog's header (without column 0).
        /// </summary>
        private void AddRecordRow(int packNum)
        {
            DataRow row = realRecordDataTable.NewRow();
            DateTime now = DateTime.Now;
            // The record number is the count before this row, starting at 0 after a protocol load.
            row[0] = studioCtrl.DigitRecordCount;
            row[1] = packNum;
            row[2] = now;
            row[3] = now;
            row[4] = studioCtrl.WorkModeText ?? string.Empty;
            // Names of the Warn and Protect states whose byte is nonzero, separated by spaces; the
            // text is empty when none is set.
            row[5] = string.Join(" ", studioCtrl.WarnAndProtectStateListBox.Where(s => s.StateValue != 0).Select(s => s.StateName));
            for (int i = 0; i < meterList.Count; i++)
                row[6 + i] = meterList[i].VarValue;
            realRecordDataTable.Rows.Add(row);
            studioCtrl.DigitRecordCount++;

            if (!studioCtrl.DigitReocrding) return;
            StringBuilder sb = new StringBuilder();
            sb.Append(packNum).Append('\t');
            sb.AppendFormat("{0:yyyy-MM-dd}\t{0:HH:mm:ss}\t", now);
            sb.Append(row[4]).Append('\t').Append(row[5]).Append('\t');
            foreach (DigitVar dv in meterList)
                sb.AppendFormat(RealTimeRecordDialog.GetStringFormat(dv.VarScale, ""), dv.VarValue).Append('\t');
            sb.Append("\r\n");
            // One tab-separated text file per pack, for example prefix_Pack_0.xls. Rows are
            // appended in the system's default encoding.
            File.AppendAllText(string.Format("{0}_Pack_{1}.xls", studioCtrl.DigitRecordSyncFileName, packNum), sb.ToString(), Encoding.Default);
        }

        #endregion
    }
}
