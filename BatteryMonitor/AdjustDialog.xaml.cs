/*
 * Lets an operator send calibration values, board time reads and writes, and bit-level control
 * commands to the battery pack currently shown. Each command handler builds a DataFrame with one
 * of the frame builders. It then raises requestSendEvent with that frame and opens a prompt that
 * shows the frame's localized Comment, leaving the actual sending to whoever subscribes. The owner
 * must fill studioCtrl, adjustParaList and teleCtrlList before the window loads, because
 * Window_Loaded binds them only once. Commands that change the device are enabled only while
 * studioCtrl reports a live link and administrator rights.
 */
using System;
using FirmwareUpdate.DataFrame;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
namespace BatteryMonitor
{
    /// <summary>
    /// AdjustDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AdjustDialog : DXWindow
    {
        //信号事件
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        /// <summary>
        /// Raised with each built frame; when nothing is subscribed, the handlers skip both the
        /// send and the prompt.
        /// </summary>
        public event infoevent requestSendEvent;

        /// <summary>
        /// Called with the frame's Comment right after requestSendEvent, so the prompt describes
        /// the command just handed off.
        /// </summary>
        public event OpenPromptDialogEvent openPromptDialogEvent;

        /// <summary>
        /// Shared state read by the CanExecute checks and frame builders: link and rights flags,
        /// protocol version, command codes and the current pack index.
        /// </summary>
        public StudioCtrl studioCtrl;
        public List<ParaIntVar> adjustParaList;
        public List<CtrlVar> teleCtrlList;

        public AdjustDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 窗体加载数据，执行关联
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Bindings are set only here, so assigning new lists to these fields after load does
            // not change what the grids show.
            mainGrid.DataContext = this.studioCtrl;
            adjustDataGrid.ItemsSource = this.adjustParaList;
            ControlListbox.ItemsSource = this.teleCtrlList;
        }
        #region log cmd functions
        //---------------------------------------------------------------
        //group adjust
        private void SendTeleAdjust_CanExcecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter is the grid row index; without one the button stays disabled.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
                return;
            }
            int rowIndex = (int)e.Parameter;
            // Sending is disabled for a row whose cells fail validation, so an invalid entry is
            // not turned into a frame.
            if (adjustDataGrid != null
                && !CommonFun.DataGridRowHasError(adjustDataGrid, rowIndex))
            {
                e.CanExecute = this.studioCtrl.LinkOn && this.studioCtrl.Administor;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void SendTeleAdjust_Excecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Committing first pushes any value still being edited into the ParaIntVar, so the
            // frame carries the typed value rather than the previous one.
            adjustDataGrid.CommitEdit();
            // The frame uses the row of the clicked button, whose index is the command parameter.
            ParaIntVar setVar = (ParaIntVar)adjustDataGrid.Items[(int)e.Parameter];
            DataFrame frame = ReqAdjustFrame(setVar);
            if (requestSendEvent!=null)
            {
                this.requestSendEvent(this, new RequestSendEventArgs(frame));
                this.openPromptDialogEvent(frame.Comment);
            }
        }

        private void ReadBoardTime_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reading the time needs only a live link, while setting time, adjusting and control
            // also require Administor.
            if (studioCtrl != null)
                e.CanExecute = this.studioCtrl.LinkOn;
            else
                e.CanExecute = false;
        }

        private void ReadBoardTime_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataFrame frame = ReqReadBoardTimeFrame();
            if (requestSendEvent != null)
            {
                this.requestSendEvent(this, new RequestSendEventArgs(frame));
                this.openPromptDialogEvent(frame.Comment);
            }
        }

        private void SetBoardTime_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null)
            {
                e.CanExecute = this.studioCtrl.LinkOn && this.studioCtrl.Administor;
            }
            else
                e.CanExecute = false;
        }

        private void SetBoardTime_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The board is set to this PC's local clock at the moment the command runs.
            DataFrame frame = ReqSetBoardTimeFrame(DateTime.Now);
            if (requestSendEvent != null)
            {
                this.requestSendEvent(this, new RequestSendEventArgs(frame));
                this.openPromptDialogEvent(frame.Comment);
            }
        }

        private void SendTeleCtrl_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null)
                e.CanExecute = this.studioCtrl.LinkOn && this.studioCtrl.Administor;
            else
                e.CanExecute = false;
        }

        private void SendTeleCtrl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CtrlVar ctrl = (CtrlVar)e.Parameter;
            DataFrame frame = TeleCtrlFrame(ctrl);
            if (requestSendEvent != null)
            {
                this.requestSendEvent(this, new RequestSendEventArgs(frame));
                this.openPromptDialogEvent(frame.Comment);
            }
        }
        #endregion

        #region remote functions send frame
        private DataFrame ReqReadBoardTimeFrame()
        {
            // The request is addressed to the pack currently shown and carries no parameters.
            int index = this.studioCtrl.CurDispPackIndex;
            DataFrame frame = new DataFrame(
                this.studioCtrl.RemoteProtocolVer,
                this.studioCtrl.ProtocolCmd.CID2_GetTime, index,
                new ParaInfo[] { });
            frame.Comment = (string)App.Current.Resources["DataFrame_GetRemoteTime"];            
            return frame;
        }
        private DataFrame ReqSetBoardTimeFrame(DateTime dateTime)
        {
            // ParaInfo is a value type, so the array elements already exist and only their fields
            // are set; the year gets two bytes because it exceeds one byte's range, and each other
            // field gets one.
            ParaInfo[] values = new ParaInfo[6];
            values[0].Value = dateTime.Year; values[0].ByteNum = 2;
            values[1].Value = dateTime.Month; values[1].ByteNum = 1;
            values[2].Value = dateTime.Day; values[2].ByteNum = 1;
            values[3].Value = dateTime.Hour; values[3].ByteNum = 1;
            values[4].Value = dateTime.Minute; values[4].ByteNum = 1;
            values[5].Value = dateTime.Second;values[5].ByteNum = 1;

            int index = this.studioCtrl.CurDispPackIndex;
            DataFrame frame = new DataFrame(
                this.studioCtrl.RemoteProtocolVer,
                this.studioCtrl.ProtocolCmd.CID2_SetTime, index, values);
            frame.Comment = (string)App.Current.Resources["DataFrame_SetRemoteTime"];            
            return frame;
        }

        private DataFrame ReqAdjustFrame(ParaIntVar setVar)
        {
            //控制参数
            ParaInfo paraIndexInfo;
            // The frame body is a one-byte parameter index followed by a two-byte value; both
            // fields of each struct local must be assigned before it is used.
            paraIndexInfo.ByteNum = 1;
            paraIndexInfo.Value = setVar.ParaIndex;
            //设置值
            ParaInfo paraValInfo;
            paraValInfo.ByteNum = 2;
            // ConvertBack(null) supplies the integer that is sent to the device for this variable.
            paraValInfo.Value = setVar.ConvertBack(null);
            //发送数据帧
            int index = this.studioCtrl.CurDispPackIndex;
            DataFrame frame = new DataFrame(
                this.studioCtrl.RemoteProtocolVer,
                this.studioCtrl.ProtocolCmd.CID2_Adjust, index,
                new ParaInfo[] { paraIndexInfo, paraValInfo });
            // The prompt text is a resource format string filled with the variable's name, value
            // and unit.
            frame.Comment = string.Format((string)App.Current.Resources["DataFrame_ExecuteAdjust"],
                setVar.VarName, setVar.VarValue, setVar.VarUnit);
            return frame;
        }

        private DataFrame TeleCtrlFrame(CtrlVar ctrlVar)
        {
            // The body has three one-byte parameters: pack index, bit position and action code.
            ParaInfo paraInfo1;
            paraInfo1.ByteNum = 1;
            paraInfo1.Value = this.studioCtrl.CurDispPackIndex;//对当前的电池簇进行控制

            int index = this.studioCtrl.CurDispPackIndex;
            //控制位置:字节序号*8+位序号
            ParaInfo paraInfo2;
            paraInfo2.ByteNum = 1;
            // For example, ByteIndex 2 and BitIndex 3 give 2*8+3 = 19.
            paraInfo2.Value = ctrlVar.ByteIndex * 8 + ctrlVar.BitIndex;

            string switchText;
            ParaInfo paraInfo3;
            paraInfo3.ByteNum = 1;
            // Only OnOff controls choose between two action codes by StateValue; any other type
            // sends 0x00 with empty switch text.
            if (ctrlVar.CtrlType == "OnOff")
            {
                if (ctrlVar.StateValue)
                {
                    paraInfo3.Value = 0x10;
                    switchText = (string)App.Current.Resources["DataFrame_Open"];
                }
                else
                {
                    paraInfo3.Value = 0x1f;
                    switchText = (string)App.Current.Resources["DataFrame_Close"];
                }
            }
            else
            {
                paraInfo3.Value = 0x00;
                switchText = "";
            }
            DataFrame frame = new DataFrame(
                this.studioCtrl.RemoteProtocolVer,
                this.studioCtrl.ProtocolCmd.CID2_TeleCtrlExt, index,
                new ParaInfo[] { paraInfo1, paraInfo2, paraInfo3 });
            // Arguments fill the resource string's placeholders in order: pack index, control
            // name, switch text, byte index and bit index.
            frame.Comment = string.Format((string)App.Current.Resources["DataFrame_ExecuteFuctionSwitch"],
                this.studioCtrl.CurDispPackIndex, ctrlVar.CtrlName, switchText,
                ctrlVar.ByteIndex, ctrlVar.BitIndex);
            return frame;
        }
        #endregion

    }
}
