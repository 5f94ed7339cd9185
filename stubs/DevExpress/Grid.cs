// Stand-in for DevExpress.Xpf.Grid and DevExpress.Xpf.Editors.Settings, with only the members
// BatteryMonitor uses. The grid shows its rows in a WPF DataGrid through its columns; with
// AutoGenerateColumns AddNew it makes one column per column of its ItemsSource.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors.Settings
{
    public class TextEditSettings
    {
        public string DisplayFormat { get; set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew
    }

    public class TableView
    {
        public bool AllowEditing { get; set; }
        public bool ShowGroupPanel { get; set; }
    }

    public class GridColumn
    {
        public object Header { get; set; }
        public Style HeaderStyle { get; set; }
        public BindingBase Binding { get; set; }
        public TextEditSettings EditSettings { get; set; }
    }

    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(GridControl), new PropertyMetadata(null, OnItemsSourceChanged));

        readonly DataGrid grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };

        public GridControl()
        {
            Columns = new ObservableCollection<GridColumn>();
            Content = grid;
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollection<GridColumn> Columns { get; private set; }

        public TableView View { get; set; }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControl control = (GridControl)d;
            IListSource listSource = e.NewValue as IListSource;
            IEnumerable rows = listSource != null ? listSource.GetList() : e.NewValue as IEnumerable;
            DataView view = rows as DataView;
            // Columns are generated only for a DataView source here; DevExpress with AddNew also
            // generates them from the properties of any item type.
            if (control.AutoGenerateColumns == AutoGenerateColumnsMode.AddNew && view != null)
            {
                control.Columns.Clear();
                foreach (DataColumn column in view.Table.Columns)
                    control.Columns.Add(new GridColumn { Header = column.Caption, Binding = new Binding("[" + column.ColumnName + "]") });
            }
            // The DataGrid columns are rebuilt only when ItemsSource changes, so later edits to
            // Columns or View show nothing, unlike GridControl, which follows them.
            control.grid.Columns.Clear();
            foreach (GridColumn column in control.Columns)
            {
                Binding binding = column.Binding as Binding;
                if (binding != null && column.EditSettings != null && binding.StringFormat == null)
                    binding.StringFormat = column.EditSettings.DisplayFormat;
                control.grid.Columns.Add(new DataGridTextColumn { Header = column.Header, HeaderStyle = column.HeaderStyle, Binding = column.Binding });
            }
            control.grid.IsReadOnly = control.View == null || !control.View.AllowEditing;
            control.grid.ItemsSource = rows;
        }
    }
}
