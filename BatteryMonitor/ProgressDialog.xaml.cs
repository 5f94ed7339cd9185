/*
 * Runs a countdown window that waits for the result of a sent frame. A System.Threading.Timer
 * starts on Loaded, and after the given number of ticks it sets Result to false, showing a timeout
 * message. In history mode its first tick sets Result to true. The owner can also set Result.
 * Every write to Result disposes the timer, and a true value closes the window when auto-close was
 * requested. A double click or the button raises userCancelEvent, stops the timer and closes.
 * TypeMsg, ResultMsg, Result and IsHistory raise PropertyChanged for bindings to the window
 * itself.
 */
using BatteryMonitor;
using DevExpress.Xpf.Core;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BatteryMonitor
{
    /// <summary>
    /// progressDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressDialog : DXWindow, INotifyPropertyChanged
    {
        #region EventDef
        public delegate void infoevent(object sender);//声明一个委托

        public event infoevent userCancelEvent;       //定义事件
        
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        
        #region VarDctr

        public bool noneDetailText = true;
        public bool nonCancelButton = false;
        /// <summary>
        /// Created in splashWindow_Loaded. Before that it is null, which the cancel handlers check
        /// for.
        /// </summary>
        public Timer ReSendTimer;
        /// <summary>
        /// Counts timer ticks. It is touched only on the timer thread and compared against
        /// _sendCount to detect the timeout.
        /// </summary>
        int sendCountNow = 0;
        int _sendCount;
        bool AutoDispear;
        int period;

        #endregion

        #region VarList

        private string typeMsg = "Not init"; 
        public string TypeMsg
        {
            get { return typeMsg; }
            set
            {
                typeMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TypeMsg"));
            }
        }

        private string resultMsg = "";
        public string ResultMsg
        {
            get { return resultMsg; }
            set
            {
                resultMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ResultMsg"));
            }
        }

        private bool result = true;
        public bool Result
        {
            get { return result; }
            set
            {
                // The timer is disposed unconditionally, so Result must not be set before Loaded
                // has created it.
                ReSendTimer.Dispose();
                result = value;
                if (value)
                {
                    if (AutoDispear)
                    {
                        this.Close();
                    }
                }
                else
                {
                    ResultMsg = (String)Application.Current.Resources["ProgressForm_TimeOut"];
                }
                OnPropertyChanged(new PropertyChangedEventArgs("Result"));
            }
        }

        private bool isHistory = false;
        public bool IsHistory
        {
            get { return isHistory; }
            set
            {
                isHistory = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsHistory"));
            }
        }
        
        #endregion

        #region FunctionDef

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }


        /// <summary>
        /// _totalCount is the number of ticks before timing out, and _period is the tick interval
        /// in milliseconds. _autoDispear closes the window as soon as Result becomes true.
        /// </summary>
        public ProgressDialog(int _totalCount, int _period, bool _autoDispear)
        {
            _sendCount = _totalCount;
            period = _period;
            AutoDispear = _autoDispear;
            InitializeComponent();
            this.DataContext = this;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Double click and the button both do the same thing. They notify listeners before
        /// disposing the timer and closing.
        /// </summary>
        private void DXWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (userCancelEvent != null)
                userCancelEvent(this);

            if (ReSendTimer != null) ReSendTimer.Dispose();
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (userCancelEvent != null)
                userCancelEvent(this);
            if (ReSendTimer != null) ReSendTimer.Dispose();
            this.Close();
        }

        private void splashWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The callback runs on a thread-pool thread, so changes to Result are posted to the UI
            // thread with Dispatcher.BeginInvoke.
            ReSendTimer = new Timer(_ =>
            {
                try
                {
                    // In history mode, no reply is awaited, and the first tick reports success.
                    if (isHistory)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() => Result = true));
                        return;
                    }
                    
                    sendCountNow++;
                    // The first tick fires at once, so with 3 ticks every 1000 ms the third tick
                    // reaches _sendCount and sets Result to false about 2 s after loading.
                    if (sendCountNow == _sendCount)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() => Result = false));
                    }
                }
                catch (Exception err)
                { 
                    ResultMsg = String.Format("{0}\n{1}", this.GetType(), err.Message);
                    throw;
                }


            }, null, 0, period);
        }
        #endregion
    }
}
