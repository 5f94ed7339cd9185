/*
 * Shows a progress dialog for a long-running operation: while it is open, a waiting ring is
 * visible and a thread-pool timer counts ticks, reporting a timeout after a set number of periods.
 * Callers set ErrMsg and then Result, which stops the timer and switches the window to a success
 * or failure message. Closing the window passes Result out as the DialogResult of ShowDialog.
 * OperationText should be set before the window is shown, as it fills the waiting text and is
 * reused in the final message.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace BatteryMonitor
{
    /// <summary>
    /// TransitionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TransitionWindow : Window
    {
        // 标记器发送的次数
        public System.Threading.Timer ReSendTimer;
        /// <summary>
        /// Written only by the timer callback; it counts ticks including the first, which fires at
        /// once.
        /// </summary>
        int sendCountNow = 0;
        private int _sendCount;
        private bool AutoDispear;
        private int period;

        public TransitionWindow(int _totalCount, int _period,bool _autoDispear)
        {
            // _totalCount is the tick number at which the timeout fires; period is the timer
            // interval in milliseconds.
            _sendCount = _totalCount;
            period = _period;
            AutoDispear = _autoDispear;
            InitializeComponent();
        }

        private String errMsg = "";
        public String ErrMsg
        {
            get
            {
                return this.errMsg;
            }
            set
            {
                this.errMsg = value;
            }
        }
        private Boolean result = false;
        public Boolean Result
        {
            get
            {
                return this.result;
            }
            set
            {
                // Disposing here stops further timeout ticks once an outcome is known.
                ReSendTimer.Dispose();
                this.result = value;
                if (value)
                {
                    // UI changes are posted to the application dispatcher so that the setter can
                    // be called from any thread.
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        SuccessText.Text = String.Format((String)App.Current.Resources["TransWindowForm_ExecuteSucess"], OperationText);
                                        PromptIco.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/apply_32x32.png", UriKind.Relative));
                                    }));
                }
                else
                {
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        SuccessText.Text = String.Format((String)App.Current.Resources["TransWindowForm_ExecuteFail"], OperationText, ErrMsg);
                                        PromptIco.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/cancel_32x32.png", UriKind.Relative));
                                    }));
                }
                // Posted after the text and icon update, so on the same dispatcher it runs after
                // them, revealing the result and hiding the wait indicators; only Close remains
                // enabled.
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                PromptIco.Visibility = Visibility.Visible;
                                SuccessText.Visibility = Visibility.Visible;
                                WaitPanel.Visibility = Visibility.Collapsed;
                                Ring.Visibility = Visibility.Collapsed;
                                CancelButton.IsEnabled = false;
                                CloseButton.IsEnabled = true;
                            }));
            }
        }

        private string operationText;

        public string OperationText
        {
            get { return operationText; }
            set
            {
                operationText = value;
                // The operation name is inserted at the {0} placeholder of the resource string.
                WaitText.Text = String.Format((String)App.Current.Resources["TransWindowForm_Executing"], value);
            }
        }

        private void splashWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A due time of 0 makes the first tick immediate, so with a count of 5 and a period of
            // 1000 the timeout fires at the fifth tick, about 4 seconds after loading; a count of
            // zero or less never matches because the counter starts at 1.
            ReSendTimer = new System.Threading.Timer(new System.Threading.TimerCallback((_) =>
                        {
                            try
                            {
                                sendCountNow++;
                                if (sendCountNow == _sendCount)
                                {
                                    // The callback runs on a thread-pool thread, so Result is set
                                    // through the dispatcher, after ErrMsg.
                                    ErrMsg = (String)App.Current.Resources["TransWindowForm_TimeOut"];
                                    this.Dispatcher.BeginInvoke(new Action(() => Result = false));
                                }
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }), null, 0, period);
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void splashWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ShowDialog returns true only when Result was set to true. Setting DialogResult
            // requires the window to have been opened with ShowDialog. A window closed before its
            // result stops its timer here.
            if (ReSendTimer != null) ReSendTimer.Dispose();
            this.DialogResult = Result;
        }

    }
}
