// Stand-in for DevExpress.Xpf.Bars (tool bars and their items), with only the members
// BatteryMonitor uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : EventArgs
    {
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ToolBarControl : ToolBar
    {
        public bool AllowQuickCustomization { get; set; }
    }

    public class BarItem : ButtonBase
    {
    }

    public class BarButtonItem : BarItem
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            if (ItemClick != null) ItemClick(this, new ItemClickEventArgs());
        }
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(BarCheckItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public event ItemClickEventHandler CheckedChanged;

        /// <summary>
        /// Here CheckedChanged fires only after a click, and setting IsChecked in code raises
        /// nothing; DevExpress raises CheckedChanged whenever the check state changes.
        /// </summary>
        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
            if (CheckedChanged != null) CheckedChanged(this, new ItemClickEventArgs());
        }
    }
}
