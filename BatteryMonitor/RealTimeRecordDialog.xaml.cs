/*
 * Shows the live record table held in realRecordDataTable in a DevExpress grid and lets the user
 * start or stop recording, export the table or clear it. The owner must set studioCtrl,
 * realRecordDataDefList and realRecordDataTable before the window loads. On load, the grid gets
 * six fixed columns plus one per DigitVar, each bound by a name that must match a DataTable
 * column. Starting a recording writes tab-separated header files per pack, hands their base name
 * to studioCtrl and flags it as recording. Export walks the table pack by pack, formatting each
 * variable through GetStringFormat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.Xpf.Bars;
using Microsoft.Win32;
using System.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using System.Windows.Data;
using System.Windows.Controls;

namespace BatteryMonitor
{
    /// <summary>
    /// RealTimeRecordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimeRecordDialog : DevExpress.Xpf.Core.DXWindow
    {

        /// <summary>
        /// Signature of commandRequest; within this dialog the event is raised only from
        /// Window_Closed, with the string "Closed".
        /// </summary>
        public delegate void infoevent(object sender, string cmdType);
        public event infoevent commandRequest;

        /// <summary>
        /// Shared controller: this dialog drives its recording flag, sync file base name and record
        /// count, reads its pack scan mask, and makes it the DataContext of mainDock.
        /// </summary>
        public StudioCtrl studioCtrl;
        /// <summary>
        /// Variable definitions, in the same order as the value columns that follow the six fixed
        /// columns of realRecordDataTable; both the grid columns and the export rely on that order.
        /// </summary>
        public List<DigitVar> realRecordDataDefList;
        /// <summary>
        /// Expected ItemArray layout: number (int), pack (int), date and time (DateTime each),
        /// mode, warning, then one float per entry of realRecordDataDefList.
        /// </summary>
        public DataTable realRecordDataTable;

        public RealTimeRecordDialog()
        {
            this.InitializeComponent();
        }

        private void StartButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DevExpress.Xpf.Bars.BarButtonItem barButtonItem = sender as DevExpress.Xpf.Bars.BarButtonItem;
            // The button works as a toggle keyed on its caption: only the localized Run text
            // starts recording, and any other caption stops it.
            if ((string)barButtonItem.Content == (string)Application.Current.Resources["RealTimeForm_Run"])
            {
                try
                {
                    Directory.CreateDirectory("RealTimeRecord");
                    // Base path RealTimeRecord\yyyyMMdd_HHmm with minute resolution; studioCtrl
                    // receives it as the prefix for the per-pack files.
                    string fileNameFormat = string.Format("RealTimeRecord\\{0:yyyyMMdd_HHmm}", DateTime.Now);
                    studioCtrl.DigitRecordSyncFileName = fileNameFormat;

                    StringBuilder sb = new StringBuilder();
                    string rowHeader = "\t";
                    string rowEnder = "\r\n";
                    foreach (DataColumn dc in realRecordDataTable.Columns)
                    {
                        // The first column is left out, so the header starts at the second column;
                        // every caption is followed by a tab, leaving a trailing tab before the
                        // CRLF.
                        if (dc != realRecordDataTable.Columns[0])
                        {  
                            sb.Append(dc.Caption);
                            sb.Append(rowHeader);
                        }
                    }
                    sb.Append(rowEnder);

                    // PacksScanFlag is read as a 16-bit mask where bit i selects pack i, so 0x05
                    // writes _Pack_0.xls and _Pack_2.xls. A zero mask writes the single
                    // _Pack_0.xls file on each of the 16 passes.
                    for (int i = 0; i < 16; i++)
                    {
                        if (studioCtrl.PacksScanFlag == 0x0)
                        {
                            string fileName = string.Format("{0}_Pack_0.xls", fileNameFormat);
                            // WriteAllText overwrites, so starting again within the same minute
                            // replaces the earlier header files; the content is tab-separated text
                            // in Encoding.Default despite the .xls extension.
                            File.WriteAllText(fileName, sb.ToString(), Encoding.Default);
                        }
                        else
                        {
                            if ((studioCtrl.PacksScanFlag & (0x1 << i)) != 0)
                            {
                                string fileName = string.Format("{0}_Pack_{1}.xls", fileNameFormat, i);
                                File.WriteAllText(fileName, sb.ToString(), Encoding.Default);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure to create the directory or a file is shown as the localized
                    // prefix followed by the exception message.
                    string strErr = (string)Application.Current.Resources["RealTimeForm_CreateFileFail"] + ex.Message;
                    MessageBox.Show(strErr, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // This runs after the try/catch, so recording is switched on whether or not the
                // header files were written.
                studioCtrl.DigitReocrding = true;
            }
            else
            {
                studioCtrl.DigitReocrding = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeDataGrid();
            // Columns are built before ItemsSource is set. Because the grid shows the table's
            // DefaultView, rows added to or cleared from realRecordDataTable appear without
            // rebinding.
            recordDataGrid.ItemsSource = realRecordDataTable.DefaultView;   //显示内容为修改后的Datatable
            mainDock.DataContext = studioCtrl;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // The owner is notified only if it has subscribed.
            if (commandRequest != null) commandRequest(this, "Closed");
        }

        private void SaveButton_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "xls files (*.xls)|*.xls|All files (*.*)|*.*";
            // Default name is the localized group-data text followed by a yyyyMMdd_HHmm stamp.
            saveFileDialog1.FileName = string.Format((string)Application.Current.Resources["RealTimeForm_GroupData"] + " {0:yyyyMMdd_HHmm}", DateTime.Now);
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == true)
            {
                // Exports the whole table as tab-separated text with CRLF row ends; if the dialog
                // is cancelled, nothing is written.
                StringBuilder sb = recordDataTableToCSV("\t", "\r\n");
                File.WriteAllText(saveFileDialog1.FileName, sb.ToString(), Encoding.Default);
            }
        }

        /// <summary>
        /// 数据表实例化，运行时行列数不可变
        /// </summary>
        private void InitializeDataGrid()
        {
            Style columnHeaderStyle = (Style)FindResource("columnHeaderStyle");
            ControlTemplate contentTemplate = (ControlTemplate)FindResource("celltextTemplate");

            // Fixed columns are added in the order number, Pack#, date, time, mode, warning. Each
            // binds by a path equal to its header text, so the DataTable's column names must equal
            // these localized strings.
            GridColumn gc0 = new GridColumn();
            TextEditSettings tSettings0 = new TextEditSettings();
            gc0.Header = (string)Application.Current.Resources["RealTimeForm_Num"];
            if (columnHeaderStyle != null) gc0.HeaderStyle = columnHeaderStyle;
            Binding b0 = new Binding();
            b0.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Num"]);
            gc0.Binding = b0;
            tSettings0.DisplayFormat = "{0}";
            gc0.EditSettings = tSettings0;
            recordDataGrid.Columns.Add(gc0);

            GridColumn gc4 = new GridColumn();
            gc4.Header = "Pack#";
            Binding b4 = new Binding();
            // Pack# is bound by a fixed name, not a localized resource string, unlike the other
            // fixed columns.
            b4.Path = new PropertyPath("Pack#");
            gc4.Binding = b4;
            recordDataGrid.Columns.Add(gc4);

            GridColumn gc1 = new GridColumn();
            TextEditSettings tSettings1 = new TextEditSettings();
            gc1.Header = (string)Application.Current.Resources["RealTimeForm_Date"];
            if (columnHeaderStyle != null) gc1.HeaderStyle = columnHeaderStyle;
            gc1.EditSettings = tSettings1;
            Binding b1 = new Binding();
            b1.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Date"]);
            // The binding format and the editor DisplayFormat use the same pattern, padding the
            // value with a space on each side.
            b1.StringFormat = " {0:yyyy-MM-dd} ";
            tSettings1.DisplayFormat = " {0:yyyy-MM-dd} ";
            gc1.Binding = b1;
            recordDataGrid.Columns.Add(gc1);

            GridColumn gc2 = new GridColumn();
            TextEditSettings tSettings2 = new TextEditSettings();
            gc2.Header = (string)Application.Current.Resources["RealTimeForm_Time"];
            gc2.EditSettings = tSettings2;
            if (columnHeaderStyle != null) gc2.HeaderStyle = columnHeaderStyle;
            Binding b2 = new Binding();
            b2.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Time"]);
            b2.StringFormat = " {0:HH:mm:ss} ";
            gc2.Binding = b2;
            tSettings2.DisplayFormat = " {0:HH:mm:ss} ";
            recordDataGrid.Columns.Add(gc2);

            GridColumn gc3 = new GridColumn();
            TextEditSettings tSettings3 = new TextEditSettings();
            gc3.Header = (string)Application.Current.Resources["RealTimeForm_Mode"];
            gc3.EditSettings = tSettings3;
            Binding b3 = new Binding();
            b3.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Mode"]);
            b3.StringFormat = " {0} ";
            tSettings3.DisplayFormat = " {0} ";
            gc3.Binding = b3;
            recordDataGrid.Columns.Add(gc3);


            GridColumn gc5 = new GridColumn();
            TextEditSettings tSettings5 = new TextEditSettings();
            gc5.Header = (string)Application.Current.Resources["RealTimeForm_Warn"];
            gc5.EditSettings = tSettings5;
            Binding b5 = new Binding();
            b5.Path = new PropertyPath((string)Application.Current.Resources["RealTimeForm_Warn"]);
            b5.StringFormat = " {0} ";
            tSettings5.DisplayFormat = " {0} ";
            gc5.Binding = b5;
            recordDataGrid.Columns.Add(gc5);

            // Adds one column per variable, headed and bound as Name(Unit): a variable Voltage
            // with unit V binds to the column "Voltage(V)". Its decimal places come from its
            // scale.
            foreach (DigitVar dv in realRecordDataDefList)
            {
                GridColumn gc = new GridColumn();
                TextEditSettings tSettings = new TextEditSettings();
                gc.Header = string.Format("{0}({1})", dv.VarName, dv.VarUnit);
                gc.EditSettings = tSettings;
                Binding b = new Binding();
                b.Path = new PropertyPath(string.Format("{0}({1})", dv.VarName, dv.VarUnit));
                b.StringFormat = GetStringFormat(dv.VarScale, "");
                tSettings.DisplayFormat = GetStringFormat(dv.VarScale, "");
                gc.Binding = b;
                recordDataGrid.Columns.Add(gc);
            }
        }
        
        /// <summary>
        /// 将一份动态数据表存储数据转换为字符串
        /// </summary>
        /// <param name="p_ColumnChar">列间字符</param>
        /// <param name="p_RowChar">行尾字符</param>
        /// <returns></returns>
        private StringBuilder recordDataTableToCSV(string p_ColumnChar, string p_RowChar)
        {
            // Unlike the recording header, this header includes the first column, so each exported
            // row begins with the record number.
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn dc in realRecordDataTable.Columns)
            {
                sb.Append(dc.Caption);
                sb.Append(p_ColumnChar);
            }
            sb.Append(p_RowChar);
            //分pack排列输出
            for (int pack = 0; pack < 16; pack++)
            {
                // The table is scanned once for each pack from 0 to 15, which groups rows by pack
                // while keeping table order within a pack; rows whose pack lies outside that range
                // are not exported.
                foreach (DataRow dr in realRecordDataTable.Rows)
                {
                    Object[] vals = dr.ItemArray;    //序号，Pack号，日期，时间，工作模式，告警，各变量
                    if ((int)vals[1] == pack)
                    {
                        // The casts require boxed int, DateTime and float values at these
                        // positions; any other type throws InvalidCastException.
                        sb.Append((int)vals[0]);
                        sb.Append(p_ColumnChar);
                        sb.Append((int)vals[1]);
                        sb.Append(p_ColumnChar);
                        sb.AppendFormat("{0:yyyy-MM-dd}", (DateTime)vals[2]);
                        sb.Append(p_ColumnChar);
                        sb.AppendFormat("{0:HH:mm:ss}", (DateTime)vals[3]);
                        sb.Append(p_ColumnChar);

                        sb.Append(vals[4]);
                        sb.Append(p_ColumnChar);
                        sb.Append(vals[5]);
                        sb.Append(p_ColumnChar);

                        int dataIndex = 6;
                        // Values are read by position from index 6 in definition order, so
                        // realRecordDataDefList must match the order of the table's value columns.
                        foreach (DigitVar dv in realRecordDataDefList)
                        {
                            float val = (float)vals[dataIndex++];
                            string strformat = GetStringFormat(dv.VarScale, "");
                            // With scale 0.1, the value 3.456 becomes " 3.5  ": the format's
                            // padding spaces come before the column tab.
                            sb.AppendFormat(strformat, val);
                            sb.Append(p_ColumnChar);
                        }
                        sb.Append(p_RowChar);
                    }
                }
            }
            return sb;
        }

        public static string GetStringFormat(float scale, string unitName)
        {
            string str;
            // Scales are compared by exact float equality, so only 0.001f, 0.01f and 0.1f give 3,
            // 2 or 1 decimals; any other scale, such as 1 or 0.5, formats as a whole number.
            if (scale == 0.001f)
            {
                str = " {0:F3} ";
            }
            else if (scale == 0.01f)
            {
                str = " {0:F2} ";
            }
            else if (scale == 0.1f)
            {
                str = " {0:F1} ";
            }
            else
            {
                str = " {0:F0} ";
            }
            // With unit "V" and scale 0.01f the result is " {0:F2} V "; with an empty unit it ends
            // in two spaces.
            str += (unitName + " ");
            return str;
        }

        private void ClearButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The bound grid empties with the table, and studioCtrl's record counter is reset to
            // match.
            realRecordDataTable.Rows.Clear();
            studioCtrl.DigitRecordCount = 0;//统计个数为0
        }

        private void CloseButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.Close();
        }

    }
}
