/*
 * Collects a start moment, an end moment and an interval for scheduled recording, then sends a
 * start or stop request for the pack currently shown in studioCtrl. mainGrid is bound to the
 * window itself, so the three properties raise PropertyChanged to keep the form fields current.
 * Toggling the check item validates the inputs and builds a DataFrame under the
 * CID2_ScheduleRecord command. It then raises requestSendEvent with the frame, followed by
 * openPromptDialogEvent with the frame's comment.
 */
using System;
using FirmwareUpdate.DataFrame;
using System.Windows;
using DevExpress.Xpf.Bars;
using System.ComponentModel;


namespace BatteryMonitor
{
    /// <summary>
    /// RemoteScheduleDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteScheduleDialog : DevExpress.Xpf.Core.DXWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Carries each built DataFrame to the subscriber, wrapped in RequestSendEventArgs.
        /// </summary>
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        public event infoevent requestSendEvent;

        public event OpenPromptDialogEvent openPromptDialogEvent;
        public StudioCtrl studioCtrl;

        /// <summary>
        /// Backing fields for the bound properties; assign through the properties so the form
        /// updates.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;
        private int dutySeconds;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) PropertyChanged(this, e);
        }

        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("StartTime"));
            }
        }
        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("EndTime"));
            }
        }
        public int DutySeconds
        {
            get
            {
                return dutySeconds;
            }
            set
            {
                dutySeconds = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("DutySeconds"));
            }
        }

        public RemoteScheduleDialog()
        {
            InitializeComponent();
        }

        private void BarCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            string strErr;
            DataFrame df;
            // The checked state after the click decides the action: checked sends a start request,
            // unchecked a stop request.
            if (StartCheckbox.IsChecked.Value)
            {
                // The caption changes before validation, so it shows the start text even when the
                // inputs are rejected.
                StartCheckbox.Content = (string)Application.Current.Resources["ScheduleForm_Start"];
                strErr = string.Empty;
                // Both checks always run and their messages are joined, so an end time before the
                // start time together with a zero interval reports both errors in one box.
                if (StartTime >= EndTime) strErr = (string)Application.Current.Resources["ScheduleForm_MomentError"];//持数时间的起始时刻应早于终止时刻
                if (DutySeconds <= 0) strErr += (string)Application.Current.Resources["ScheduleForm_IntervalError"];
                if (strErr == string.Empty)
                {
                    df = ReqStartScheduleRecordFrame(StartTime, EndTime, DutySeconds);
                    // Both events are invoked without a null check, so each needs a handler before
                    // the item is toggled.
                    requestSendEvent(this, new RequestSendEventArgs(df));
                    openPromptDialogEvent(df.Comment);
                }
                else
                {
                    MessageBox.Show(strErr, (string)Application.Current.Resources["ScheduleForm_DataError"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                StartCheckbox.Content = (string)Application.Current.Resources["ScheduleForm_Stop"];
                df = ReqStopScheduleRecordFrame();
                requestSendEvent(this, new RequestSendEventArgs(df));
                openPromptDialogEvent(df.Comment);
            }
        }

        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext is set first, so the bound fields pick up the defaults through
            // PropertyChanged: the current time, one day later and 10 seconds.
            mainGrid.DataContext = this;
            StartTime = DateTime.Now;
            EndTime = StartTime.AddDays(1); //默认一天持数
            DutySeconds = 10;
        }

        private DataFrame ReqStartScheduleRecordFrame(DateTime startDateTime, DateTime endDateTime, int interval)
        {
            // Fourteen fields are packed in order: a one-byte leading value 16, then the start
            // moment as a 2-byte year plus five 1-byte parts, the end moment in the same way, and
            // a 2-byte interval, 17 bytes in all.
            ParaInfo[] pl = new ParaInfo[14];
            pl[0].Value = 16;
            pl[0].ByteNum = 1;
            pl[1].Value = startDateTime.Year;
            pl[1].ByteNum = 2;
            pl[2].Value = startDateTime.Month;
            pl[2].ByteNum = 1;
            pl[3].Value = startDateTime.Day;
            pl[3].ByteNum = 1;
            pl[4].Value = startDateTime.Hour;
            pl[4].ByteNum = 1;
            pl[5].Value = startDateTime.Minute;
            pl[5].ByteNum = 1;
            pl[6].Value = startDateTime.Second;
            pl[6].ByteNum = 1;
            pl[7].Value = endDateTime.Year;
            pl[7].ByteNum = 2;
            pl[8].Value = endDateTime.Month;
            pl[8].ByteNum = 1;
            pl[9].Value = endDateTime.Day;
            pl[9].ByteNum = 1;
            pl[10].Value = endDateTime.Hour;
            pl[10].ByteNum = 1;
            pl[11].Value = endDateTime.Minute;
            pl[11].ByteNum = 1;
            pl[12].Value = endDateTime.Second;
            pl[12].ByteNum = 1;
            pl[13].Value = interval;
            pl[13].ByteNum = 2;
            // The request is addressed to the pack currently shown in studioCtrl and uses its
            // remote protocol version.
            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_ScheduleRecord, packIndex, pl);
            df.Comment = (string)Application.Current.Resources["DataFrame_OpenScheduleRecord"];
            return df;
        }
        private DataFrame ReqStopScheduleRecordFrame()
        {
            // Stop sends a single one-byte field with the value 31, in place of the start frame's
            // leading 16, under the same command code.
            ParaInfo p = new ParaInfo();
            p.ByteNum = 1;
            p.Value = 31;
            int packIndex = studioCtrl.CurDispPackIndex;
            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_ScheduleRecord, packIndex, new ParaInfo[] { p });
            df.Comment = (string)Application.Current.Resources["DataFrame_CloseScheduleRecord"];
            return df;
        }

    }
}
