/*
 * Shows a device's integer and bit parameters, saves them to an XML file and builds protocol
 * frames that write one parameter, the module name or the whole parameter set to the current pack.
 * The caller fills the public lists, source name and control object before the window loads, and
 * Loaded binds them to the grid, list box and dock. Each command first checks link, loaded and
 * administrator state on the control object, then builds a DataFrame. The frame goes out through
 * requestSendEvent, and its Comment goes through openPromptDialogEvent.
 */
using DevExpress.Xpf.Core;
using System;
using FirmwareUpdate.DataFrame;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Xml;

namespace BatteryMonitor
{
    /// <summary>
    /// ParaManageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ParaManageDialog : DXWindow
    {
        #region Constructor

        public ParaManageDialog()
        {
            InitializeComponent();
        }

        #endregion
        #region DelegateDef

        public delegate void infoevent(object sender, RequestSendEventArgs e);
        //定义与事件相关联的委托
             
        #endregion

        #region EventDef

        public event infoevent requestSendEvent;   //定义事件
        public event OpenPromptDialogEvent openPromptDialogEvent;   //定义事件

        #endregion


        #region VarDef

        /// <summary>
        /// These collections are bound only in DXWindow_Loaded, so they must be assigned before the
        /// window is shown.
        /// </summary>
        public ObservableCollection<ParaIntVar> intParaList;
        public ObservableCollection<ParaBitVar> bitParaList;
        /// <summary>
        /// Each entry's GroupData is one packed byte of bit flags. The save routine writes it as
        /// hex, and the full download sends it as a single byte.
        /// </summary>
        public ObservableCollection<ParaIntVar> bitParaGroupList;
        /// <summary>
        /// Used as the window title argument and, when it contains a dot, as the default file name
        /// in the save dialog.
        /// </summary>
        public String paraSource;
        /// <summary>
        /// Supplies connection and permission flags, protocol version, command codes, current pack
        /// index and counts for every frame built here. It also becomes the data context of
        /// mainDock.
        /// </summary>
        public StudioCtrl studioCtrl;

        #endregion

        #region FunctionEvent


        private void BarButtonItem_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region FunctionEvent
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            intParaDataGrid.ItemsSource = intParaList;
            bitParaListBox.ItemsSource = bitParaList;
            mainDock.DataContext = studioCtrl;
            SetTitle(paraSource);
        }

        private void SetTitle(String postMsg)
        {
            this.Title = (String)Application.Current.Resources["ParaManageForm_Title"];
        }
        #endregion
        
        #region FunctionEvent_Ctrl
        /// <summary>
        /// A null parameter or a missing control object disables the command. "BitPara" also needs
        /// a list box selection, "ModualType" needs nothing else, and any other parameter needs a
        /// data grid row selected.
        /// </summary>
        private void SendOnePara_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter == null || studioCtrl == null)
            {
                e.CanExecute = false;
                return;
            }
            string cmdParam = e.Parameter as string;
            bool canSend = studioCtrl.LinkOn && studioCtrl.ParamLoaded && studioCtrl.Administor;
            if (cmdParam == "BitPara")
            {
                e.CanExecute = canSend && bitParaListBox.SelectedItem != null;
            }
            else if (cmdParam == "ModualType")
            {
                e.CanExecute = canSend;
            }
            else
            {
                if (intParaDataGrid != null)
                    e.CanExecute = canSend && intParaDataGrid.SelectedItem != null;
                else
                    e.CanExecute = false;
            }
        }
        /// <summary>
        /// The command parameter picks the frame builder with the same three-way split as
        /// SendOnePara_CanExecute, so the selection cast here relies on that check having passed.
        /// </summary>
        private void SendOnePara_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataFrame frameToSend;
            string cmdParam = e.Parameter as string;
            if (cmdParam == "BitPara")
            {
                ParaBitVar srcPara = (ParaBitVar)bitParaListBox.SelectedItem;
                frameToSend = SetBitParamFrame(srcPara);
            }
            else if (cmdParam == "ModualType")
            {
                frameToSend = SetModualTypeParamFrame(studioCtrl.ParaModualName);
            }
            else
            {
                ParaIntVar srcPara = (ParaIntVar)intParaDataGrid.SelectedItem;
                frameToSend = SetIntParamFrame(srcPara);
            }
            // Both notifications are raised only when something subscribes to requestSendEvent;
            // otherwise the built frame is dropped.
            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(frameToSend));
                openPromptDialogEvent(frameToSend.Comment);
            }
        }

        /// <summary>
        /// Uses the same link, loaded and administrator conditions as single sends, but needs no
        /// selection.
        /// </summary>
        private void DownLoadAllParams_CanExcecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null && intParaDataGrid != null)
                e.CanExecute = studioCtrl.LinkOn && studioCtrl.ParamLoaded && studioCtrl.Administor;
            else
                e.CanExecute = false;
        }

        private void DownLoadAllParams_Excecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (requestSendEvent != null)
            {
                DataFrame frameToSend = SetAllParamsFrame();
                requestSendEvent(this, new RequestSendEventArgs(frameToSend));
                openPromptDialogEvent(frameToSend.Comment);
            }
        }

        private void SaveParamFile_CanExcecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (studioCtrl != null && intParaDataGrid != null)
                e.CanExecute = studioCtrl.ParamLoaded;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// A paraSource with a dot is reused as the file name. Otherwise the name is a resource
        /// prefix followed by the current time as yyyyMMdd_HHmm.
        /// </summary>
        private void SaveParamFile_Excecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = (String)Application.Current.Resources["ParaManageForm_ParamSaveAs"];
            dlg.Filter = (String)Application.Current.Resources["ParaManageForm_FileFilter"];  
            if(paraSource.Contains("."))
                dlg.FileName = paraSource;
            else
                dlg.FileName = string.Format((String)Application.Current.Resources["ParaManageForm_Param"] + " {0:yyyyMMdd_HHmm}", DateTime.Now);
            
            // Only a confirmed dialog writes the file, updates the title and shows the success
            // box. Cancelling leaves everything unchanged.
            if (dlg.ShowDialog() == true)
            {
                SaveParamFile(dlg.FileName, intParaList.ToList());
                SetTitle(dlg.SafeFileName);
                MessageBox.Show((String)Application.Current.Resources["ParaManageForm_SaveSucess"]
                    , (String)Application.Current.Resources["ParaManageForm_MsgBoxTip"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Writes a paraGroup root holding a filetype element, the module name, one parameter
        /// element per integer entry (Name, Value, Unit) and one param_bit_group element per bit
        /// group (Name, Value).
        /// </summary>
        private void SaveParamFile(String fileName, List<ParaIntVar> paraList)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlNode docNode = xDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement rootNode = xDoc.CreateElement("paraGroup");

            XmlElement typeNode = xDoc.CreateElement("filetype"); 
            XmlText fileTypeValue = xDoc.CreateTextNode("Parameter");  
            typeNode.AppendChild(fileTypeValue);
            // The root is still empty here, so LastChild is null and InsertAfter places the node
            // at the start. Every later InsertAfter on LastChild appends.
            rootNode.InsertAfter(typeNode, rootNode.LastChild);

            

            XmlElement modualNode = xDoc.CreateElement("modualName");   //modualNode：节点会如<modualName></modualName>
            XmlText modualText = xDoc.CreateTextNode(studioCtrl.ParaModualName);
            modualNode.AppendChild(modualText);
            rootNode.InsertAfter(modualNode, rootNode.LastChild);

            foreach (ParaIntVar tmpVal in paraList)
            {
                XmlElement paraNode = xDoc.CreateElement("parameter");
                XmlElement nameNode = xDoc.CreateElement("Name");
                XmlElement valNode = xDoc.CreateElement("Value");
                XmlElement unitNode = xDoc.CreateElement("Unit");

                XmlText paraName = xDoc.CreateTextNode(tmpVal.VarName);

                string paraValText;
                // The decimal count follows the scale: a value of 3.2 with scale 0.001 is written
                // "3.200", with scale 0.1 "3.2". Any other scale casts to int, which truncates, so
                // 12.7 becomes "12".
                if (tmpVal.VarScale == 0.001m)
                    paraValText = tmpVal.VarValue.ToString("F3");
                else if(tmpVal.VarScale == 0.01M)
                    paraValText = tmpVal.VarValue.ToString("F2");
                else if (tmpVal.VarScale == 0.1M)
                    paraValText = tmpVal.VarValue.ToString("F1");
                else
                    paraValText = ((int)tmpVal.VarValue).ToString();

                XmlText paraValue = xDoc.CreateTextNode(paraValText);
                XmlText unitValue = xDoc.CreateTextNode(tmpVal.VarUnit);

                nameNode.AppendChild(paraName);
                valNode.AppendChild(paraValue);
                unitNode.AppendChild(unitValue);

                paraNode.AppendChild(nameNode);
                paraNode.AppendChild(valNode);
                paraNode.AppendChild(unitNode);

                rootNode.InsertAfter(paraNode, rootNode.LastChild);
            }

            foreach (ParaIntVar tmpVal in bitParaGroupList)
            {
                XmlElement paraNode = xDoc.CreateElement("param_bit_group");
                XmlElement nameNode = xDoc.CreateElement("Name");
                XmlElement valNode = xDoc.CreateElement("Value");

                XmlText paraName = xDoc.CreateTextNode(tmpVal.VarName);
                // Two-digit uppercase hex, so a group byte of 10 is stored as "0A".
                XmlText paraValue = xDoc.CreateTextNode(tmpVal.GroupData.ToString("X2"));

                nameNode.AppendChild(paraName);
                valNode.AppendChild(paraValue);

                paraNode.AppendChild(nameNode);
                paraNode.AppendChild(valNode);

                rootNode.InsertAfter(paraNode, rootNode.LastChild);
            }
            // The root is attached first and the declaration is then inserted before it, so the
            // saved file begins with the XML declaration.
            xDoc.InsertAfter(rootNode, xDoc.LastChild);
            xDoc.InsertBefore(docNode, rootNode);
            xDoc.Save(fileName);
        }

        /// <summary>
        /// Frame payload is pack index (1 byte), parameter index (1 byte), then the value as 2
        /// bytes after ConvertBack with the current temperature type.
        /// </summary>
        private DataFrame SetIntParamFrame(ParaIntVar srcPara)
        {
            ParaInfo[] paraList = new ParaInfo[3];
            paraList[0].ByteNum = 1;
            paraList[0].Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;

            paraList[1].ByteNum = 1;
            paraList[1].Value = srcPara.ParaIndex;
            
            paraList[2].ByteNum = 2;
            paraList[2].Value = srcPara.ConvertBack(studioCtrl.CP_ParaTmprType);

            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, packIndex, paraList);
            df.Comment = string.Format((String)Application.Current.Resources["DataFrame_SetIntParam"], studioCtrl.CurDispPackIndex, srcPara.VarName, srcPara.VarValue);
            return df;
        }

        /// <summary>
        /// A bit change sends its whole group: the group's parameter index and its full GroupData
        /// byte, not the single bit.
        /// </summary>
        private DataFrame SetBitParamFrame(ParaBitVar srcPara)
        {
            ParaInfo[] paraList = new ParaInfo[3];
            paraList[0].ByteNum = 1;
            paraList[0].Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;

            paraList[1].ByteNum = 1;
            paraList[1].Value = srcPara.GroupParaVar.ParaIndex;

            paraList[2].ByteNum = 1;
            paraList[2].Value = srcPara.GroupParaVar.GroupData;

            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, packIndex, paraList);
            df.Comment = string.Format((String)Application.Current.Resources["DataFrame_SetBitParam"], studioCtrl.CurDispPackIndex, srcPara.VarName, srcPara.VarValue);
            return df;
        }

        /// <summary>
        /// The payload is ordered as pack index, integer count, 2-byte integers, byte count, 1-byte
        /// values, group count, group bytes and a 10-byte name. The array size assumes IntParaCnt +
        /// ByteParaCnt equals intParaList.Count. With 3 integers, 2 bytes and 4 groups that gives 5
        /// + 4 + 4 + 10 = 23 slots, all filled.
        /// </summary>
        private DataFrame SetAllParamsFrame()
        {
            ParaInfo[] paraList = new ParaInfo[intParaList.Count + bitParaGroupList.Count + 4 + 10];
            paraList[0].ByteNum = 1;
            paraList[0].Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;

            int paraListIndex = 1;
            paraList[paraListIndex].ByteNum = 1;
            paraList[paraListIndex].Value = studioCtrl.IntParaCnt;
            paraListIndex++;
            
            // The first IntParaCnt entries of intParaList are the 2-byte parameters, and the next
            // ByteParaCnt entries are the 1-byte ones. The list must hold at least IntParaCnt +
            // ByteParaCnt items.
            for (int i = 0; i < studioCtrl.IntParaCnt; i++)
            {
                paraList[paraListIndex].ByteNum = 2;
                paraList[paraListIndex].Value = intParaList[i].ConvertBack(studioCtrl.CP_ParaTmprType);
                paraListIndex++;
            }
            paraList[paraListIndex].ByteNum = 1;
            paraList[paraListIndex].Value = studioCtrl.ByteParaCnt;
            paraListIndex++;
            
            for (int i = studioCtrl.IntParaCnt; i < studioCtrl.IntParaCnt + studioCtrl.ByteParaCnt; i++)
            {
                paraList[paraListIndex].ByteNum = 1;
                // Byte parameters go through the same ConvertBack and are then narrowed to a
                // single byte.
                paraList[paraListIndex].Value = (byte)intParaList[i].ConvertBack(studioCtrl.CP_ParaTmprType);
                paraListIndex++;
            }

            paraList[paraListIndex].ByteNum = 1;
            paraList[paraListIndex].Value = bitParaGroupList.Count;
            paraListIndex++;
            for (int i = 0; i < bitParaGroupList.Count; i++)
            {
                paraList[paraListIndex].ByteNum = 1;
                paraList[paraListIndex].Value = bitParaGroupList[i].GroupData;
                paraListIndex++;
            }
            // The module name always takes exactly 10 bytes. Longer names are cut, and shorter
            // ones are padded with spaces, so "AB" becomes 'A', 'B' and eight spaces.
            for (int i = 0; i < 10; i++)
            {
                paraList[paraListIndex].ByteNum = 1;
                if(i < studioCtrl.ParaModualName.Length)
                    paraList[paraListIndex].Value = studioCtrl.ParaModualName[i];
                else
                    paraList[paraListIndex].Value = (byte)' ';
                paraListIndex++;
            }

            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetAllParas, packIndex, paraList);
            df.Comment = string.Format((String)Application.Current.Resources["DataFrame_SetAllParams"], studioCtrl.CurDispPackIndex);

            
            return df;
        }

        /// <summary>
        /// Sends the module name as an ordinary set-parameter frame: pack index, a parameter index,
        /// then the name padded or cut to 10 bytes, giving 12 entries.
        /// </summary>
        private DataFrame SetModualTypeParamFrame(string modualName)
        {
            ParaInfo[] paraList = new ParaInfo[12];
            paraList[0].ByteNum = 1;
            paraList[0].Value = studioCtrl.CurDispPackIndex;
            int packIndex = studioCtrl.CurDispPackIndex;

            paraList[1].ByteNum = 1;
            // The name's parameter index is the sum of the bit-parameter start index and the
            // bit-parameter byte count.
            paraList[1].Value = studioCtrl.CP_BitParaStartIndex + studioCtrl.CP_BitParaByteNum;
            

            for (int i = 0; i < 10; i++)
            {
                paraList[2 + i].ByteNum = 1;
                if (i < modualName.Length)
                    paraList[2 + i].Value = modualName[i];
                else
                    paraList[2 + i].Value = (byte)' ';
            }

            DataFrame df = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, packIndex, paraList);
            df.Comment = string.Format((String)Application.Current.Resources["DataFrame_SetPartModelParams"], studioCtrl.CurDispPackIndex, modualName);

            return df;
        }

        #endregion
    }

    /// <summary>
    /// Carries the built frame from the dialog to whatever handles requestSendEvent.
    /// </summary>
    public class RequestSendEventArgs : EventArgs
    {
        public DataFrame FrameToSend;
        public RequestSendEventArgs(DataFrame frame)        
        {
            FrameToSend = frame;
        }
    }
}
