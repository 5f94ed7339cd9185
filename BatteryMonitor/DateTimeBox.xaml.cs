/*
 * Keeps a DateTime dependency property, Time, and exposes its year, month, day, hour, minute and
 * second as separate int properties with change notification. Writing a part builds a new DateTime
 * from the stored parts and assigns it to Time. The OnTimeChanged callback then copies every part
 * of the new value back into the fields, raises PropertyChanged for Time and all six parts, and
 * raises the bubbling TimeChanged routed event. The constructor calls that callback by hand so the
 * fields match the default Time before anything reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BatteryMonitor
{
    /// <summary>
    /// DateTimeBox.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimeBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The DateTime.Now default is evaluated once, when the static field is initialized, so
        /// every instance that never sets Time starts at that same moment.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
        DependencyProperty.Register("Time", typeof(DateTime), typeof(DateTimeBox),
        new FrameworkPropertyMetadata(DateTime.Now, OnTimeChanged));

        /// <summary>
        /// Bubble routing sends the event from this control up through its ancestors, so a parent
        /// element can handle TimeChanged from any DateTimeBox inside it.
        /// </summary>
        public static readonly RoutedEvent TimeChangedEvent =
        EventManager.RegisterRoutedEvent("TimeChanged", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(DateTimeBox));

        PropertyChangedEventHandler propertyChanged;

        Brush editBackground;

        /// <summary>
        /// These fields mirror the parts of Time and are written only by OnTimeChanged and the part
        /// setters. The constructor fills them from the default Time.
        /// </summary>
        int year;
        int month;
        int day;
        int hour;
        int minute;
        int second;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DateTimeBox()
        {
            InitializeComponent();
            // The callback reads only NewValue, so passing Time as both old and new values just
            // fills the fields and raises every notification once.
            OnTimeChanged(this, new DependencyPropertyChangedEventArgs(TimeProperty, Time, Time));
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChanged;

                PropertyChangedEventHandler attempted;

                // This compare-and-swap loop adds the handler without a lock. CompareExchange
                // returns what the field held before the call. If that differs from the snapshot,
                // another thread changed the list, so the loop retries with the newer list and no
                // subscription is lost.
                do
                {
                    attempted = handler;

                    PropertyChangedEventHandler newHandler =
                    (PropertyChangedEventHandler)Delegate.Combine(attempted, value);

                    handler = System.Threading.Interlocked.CompareExchange
                        <PropertyChangedEventHandler>(ref this.propertyChanged, newHandler, attempted);

                } while (handler != attempted);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChanged;

                PropertyChangedEventHandler attempted;

                // This uses the same retry loop as add. Removing a handler that is not in the list
                // leaves the list unchanged, and removing the last handler makes the field null.
                do
                {
                    attempted = handler;

                    PropertyChangedEventHandler newHandler =
                    (PropertyChangedEventHandler)Delegate.Remove(attempted, value);

                    handler = System.Threading.Interlocked.CompareExchange
                        <PropertyChangedEventHandler>(ref this.propertyChanged, newHandler, attempted);

                } while (handler != attempted);
            }
        }

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers the field is null and nothing is raised.
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, e);
            }
        }
        //multiple property changed
        private void OnMultiPropertyChanged(params string[] nameArray)
        {
            // Raises one event per name, in the order given; an empty array raises nothing.
            foreach (string name in nameArray)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #region 编辑框背景
        /// <summary>
        /// 编辑框背景
        /// </summary>
        public Brush EditBackground
        {
            get
            {
                return this.editBackground;
            }
            set
            {
                // The new brush is not compared with the old one, so assigning the same brush
                // still raises a notification.
                this.editBackground = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EditBackground"));
            }
        }
        #endregion
        #region 年
        /// <summary>
        /// 年
        /// </summary>
        public int Year
        {
            get
            {
                return this.year;
            }
            set
            {
                // Setting Time runs OnTimeChanged only when the value differs, and that handler
                // already raises Year and Time. The notification below covers the case where the
                // value is unchanged. A combination such as Day 31 with Month 4 makes the DateTime
                // constructor throw ArgumentOutOfRangeException before Time or the part is set.
                this.Time = new DateTime(value, this.month, this.day, this.hour, this.minute, this.second);
                this.year = value;
                OnMultiPropertyChanged("Year", "Time");
            }
        }
        #endregion
        #region 月
        /// <summary>
        /// 月
        /// </summary>
        public int Month
        {
            get
            {
                return this.month;
            }
            set
            {
                // For example, with Day at 31, setting Month to 2 throws because February has no
                // 31st. To move from 31 January to 28 February, set Day before Month.
                this.Time = new DateTime(this.year, value, this.day, this.hour, this.minute, this.second);
                this.month = value;
                OnMultiPropertyChanged("Month", "Time");
            }
        }
        #endregion
        #region 日
        /// <summary>
        /// 日
        /// </summary>
        public int Day
        {
            get
            {
                return this.day;
            }
            set
            {
                // Day 29 with Month 2 works only in a leap year: it throws for 2023 and succeeds
                // for 2024.
                this.Time = new DateTime(this.year, this.month, value, this.hour, this.minute, this.second);
                this.day = value;
                OnMultiPropertyChanged("Day", "Time");
            }
        }
        #endregion
        #region 时
        /// <summary>
        /// 时
        /// </summary>
        public int Hour
        {
            get
            {
                return this.hour;
            }
            set
            {
                // Hour must be 0 to 23, and Minute and Second 0 to 59, or the DateTime constructor
                // throws and nothing changes.
                this.Time = new DateTime(this.year, this.month, this.day, value, this.minute, this.second);
                this.hour = value;
                OnMultiPropertyChanged("Hour", "Time");
            }
        }
        #endregion
        #region 分
        /// <summary>
        /// 分
        /// </summary>
        public int Minute
        {
            get
            {
                return this.minute;
            }
            set
            {
                this.Time = new DateTime(this.year, this.month, this.day, this.hour, value, this.second);
                this.minute = value;
                OnMultiPropertyChanged("Minute", "Time");
            }
        }
        #endregion
        #region 秒
        /// <summary>
        /// 秒
        /// </summary>
        public int Second
        {
            get
            {
                return this.second;
            }
            set
            {
                this.Time = new DateTime(this.year, this.month, this.day, this.hour, this.minute, value);
                this.second = value;
                OnMultiPropertyChanged("Second", "Time");
            }
        }
        #endregion
        #region 时间
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time
        {
            // GetValue returns the effective value, which may come from a binding, a style or a
            // local value.
            get { return (DateTime)GetValue(TimeProperty); }
            // WPF bindings and XAML set the dependency property directly, without calling this
            // setter, so change handling belongs in OnTimeChanged, not here.
            set { SetValue(TimeProperty, value); }
        }
        /// <summary>
        /// 时间事件
        /// </summary>
        public event RoutedEventHandler TimeChanged
        {
            add { AddHandler(TimeChangedEvent, value); }
            remove { RemoveHandler(TimeChangedEvent, value); }
        }

        private static void OnTimeChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
        {
            // The callback is static; sender is the instance whose Time changed.
            DateTimeBox ctl = (DateTimeBox)sender;
            DateTime newTime = (DateTime)e.NewValue;
            // A new Time of 2024-03-05 14:07:09.500 sets year 2024, month 3, day 5, hour 14,
            // minute 7 and second 9. The 500 ms and the Kind are not stored, so a Time rebuilt by
            // a part setter has zero milliseconds and Kind Unspecified.
            ctl.year = newTime.Year;
            ctl.month = newTime.Month;
            ctl.day = newTime.Day;
            ctl.hour = newTime.Hour;
            ctl.minute = newTime.Minute;
            ctl.second = newTime.Second;

            // These notifications are raised only after all six fields are written, so a listener
            // reading any part sees the complete new time.
            ctl.OnMultiPropertyChanged("Time",
                "Year",
                "Month",
                "Day",
                "Hour",
                "Minute",
                "Second"
                );
            // RoutedEventArgs carries neither the old nor the new value; handlers read Time from
            // the source control.
            RoutedEventArgs args = new RoutedEventArgs(TimeChangedEvent, ctl);
            ctl.RaiseEvent(args);
        }
        #endregion
    }
}
