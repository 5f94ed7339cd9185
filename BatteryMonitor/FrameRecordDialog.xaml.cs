/*
 * Lets the user view, export and clear the frame records held in studioCtrl.FrameRecordTable. The
 * studioCtrl field has to be set before the window loads, because Loaded binds the dock panel to
 * it and the toolbar handlers read its table directly. Saving writes the table as tab-separated
 * text to a file named after the current time. Closing the window raises requestClose with the
 * window as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BatteryMonitor;
using DevExpress.Xpf.Bars;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System;

namespace BatteryMonitor
{
    /// <summary>
    /// Interaction logic for FrameRecordDialog.xaml
    /// </summary>
    public partial class FrameRecordDialog : DevExpress.Xpf.Core.DXWindow
    {
        public delegate void infoevent(object sender);
        public event infoevent requestClose = null;
        public StudioCtrl studioCtrl = null;

        public ObservableCollection<CommunicationRecord> recordframeList = new ObservableCollection<CommunicationRecord>();

        public FrameRecordDialog()
        {
            this.InitializeComponent();
        }

        //使字符序列中被替换的字符被安全的字符替换
        private string ReplaceChars(string input)
        {
            if (input == null)
                return "";
            else
            {
                // Makes a timestamp usable as a file name: spaces become underscores, and colons
                // and slashes are removed, so "yyyy/MM/dd hh:mm:ss" turns into "yyyyMMdd_hhmmss".
                input = input.Replace(" ", "_").Replace(":", "").Replace("/", "");
                return input;
            }
        }

        private void Save_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "*.xls";
            saveFileDialog.AddExtension = true;
            saveFileDialog.Filter = "xls files (*.xls)|*.xls|All files (*.*)|*.*";
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.FileName = "DataRecord_" + ReplaceChars(DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss"));

            if (saveFileDialog.ShowDialog() == true && saveFileDialog.FileName != null)
            {
                string path = saveFileDialog.FileName;
                // The output is plain tab-separated text in the system default encoding, even
                // though the dialog suggests an .xls extension; passing false overwrites any
                // existing file.
                using (StreamWriter sw = new StreamWriter(path,false, Encoding.Default))
                {
                    StringBuilder strB = new StringBuilder();
                    // Columns with the reserved caption are left out of the header, and a table
                    // with no columns produces an empty first line.
                    if (studioCtrl.FrameRecordTable != null && studioCtrl.FrameRecordTable.Columns.Count > 0)
                    {
                        for (int i = 0; i < recordTable.Columns.Count; i++)
                        {
                            string columnName = studioCtrl.FrameRecordTable.Columns[i].Caption;
                            if (columnName != "保留")
                            {
                                strB.Append(columnName).Append("\t");
                            }
                        }
                    }

                    sw.WriteLine(strB.ToString());

                    for (int i = 0; i < studioCtrl.FrameRecordTable.Rows.Count; i++)
                    {
                        StringBuilder strLine = new StringBuilder();
                        for (int j = 0; j < recordTable.Columns.Count; j++)
                        {
                            // Every field is followed by a tab, including the last one; reserved
                            // columns are left out, as in the header.
                            if (studioCtrl.FrameRecordTable.Columns[j].Caption != "保留")
                                strLine.Append((studioCtrl.FrameRecordTable.Rows[i][j]).ToString() + "\t");
                        }
                        sw.WriteLine(strLine.ToString());
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        private void Clear_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Removes every row of studioCtrl's table; the columns stay.
            studioCtrl.FrameRecordTable.Rows.Clear();
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Bindings inside the dock panel resolve against studioCtrl.
            mainDockPanel.DataContext = studioCtrl;

            // This static DevExpress setting turns off the grid's detection of data changes made
            // from other threads, and it applies to the whole process, not only to this window.
            DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // The null check lets the window close even when nothing has subscribed.
            if (this.requestClose != null)
                this.requestClose(this);
        }

        private void BarCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
        {

        }
    }
}
