/*
 * Windows Forms front end that sends a firmware image to a device over one serial port. The user
 * picks port settings and a pack number, opens the port with okBtn, loads an .ehex file with
 * browseBtn, and starts or cancels the transfer with downLoadBtn. The transfer itself runs in
 * UpdateProgramImpl, which calls back into this form through four delegates: two write frames, one
 * sets the progress bar's size and one advances it. State is shared through static members of
 * UpdateProgramImpl: config and programData go in, and the send methods report each frame's
 * outcome in IsSucess and the code length in PackageLen. Serial ports are read from the registry's
 * SERIALCOMM key at load and refreshed by a timer, and device-change messages are watched while
 * the port is open.
 */
using FirmwareUpdate.Config;
using FirmwareUpdate.DataFrame;
using FirmwareUpdate.Service.Impl;
using FirmwareUpdate.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FirmwareUpdate
{
    public partial class MainFrm : Form
    {
        /// <summary>
        /// Serial and pack settings copied from the combo boxes by initConfig and okBtn_Click, then
        /// handed to UpdateProgramImpl.config; OpenSerialCom reads its port fields.
        /// </summary>
        private MainConfig config = new MainConfig();
        /// <summary>
        /// Runs the download; its four delegate fields are bound in each constructor, so they are
        /// in place before any download button click.
        /// </summary>
        private UpdateProgramImpl update = new UpdateProgramImpl();
        /// <summary>
        /// Port-list refresh timer, created in MainFrm_Load only once the user goes on with the
        /// form, so it stays null if the user declines at startup; disposed in MainFrm_FormClosed.
        /// </summary>
        System.Threading.Timer checkSerialPortTimer = null;
        /// <summary>
        /// Pack number taken from the value column of the selected packCmb row when okBtn opens the
        /// port, then copied into config.packIndex.
        /// </summary>
        int packIndex = 0;

        /// <summary>
        /// Default constructor: Chinese UI strings, then the same delegate wiring as the language
        /// constructor.
        /// </summary>
        public MainFrm()
        {
            InitializeComponent();
            LanguageUtil.SetCH();
            // Turns off the cross-thread check. This lets the UpdateProgramImpl callbacks, which run
            // on the download thread, set controls directly.
            Control.CheckForIllegalCrossThreadCalls = false;

            //委托注册
            update.sendAppDataFrame += new Action<AppDataFrame>(sendAppDataFrame);
            update.sendBootDataFrame += new Action<BootDataFrame>(sendBootDataFrame);
            update.updataProcessBar += new Action<int>(updataProcessBar);
            update.setProcessBarMaxNum += new Action<int>(setProcessBarMax);
        }

        /// <summary>
        /// Chooses English strings only for the exact value "en"; any other value, including null
        /// or "EN", selects Chinese.
        /// </summary>
        public MainFrm(string language)
        {
            InitializeComponent();
            if (language == "en") LanguageUtil.SetEN(); else LanguageUtil.SetCH();
            Control.CheckForIllegalCrossThreadCalls = false;

            //委托注册
            update.sendAppDataFrame += new Action<AppDataFrame>(sendAppDataFrame);
            update.sendBootDataFrame += new Action<BootDataFrame>(sendBootDataFrame);
            update.updataProcessBar += new Action<int>(updataProcessBar);
            update.setProcessBarMaxNum += new Action<int>(setProcessBarMax);
        }

        /// <summary>
        /// Sets the progress bar's upper bound to the count UpdateProgramImpl reports for the
        /// transfer.
        /// </summary>
        private void setProcessBarMax(int cnt)
        {
            prbDownload.Maximum = cnt;
        }
        /// <summary>
        /// Progress callback: when the count equals UpdateProgramImpl.recordCnt, the transfer is
        /// treated as complete and the buttons return to their idle state. Example: with recordCnt
        /// 120, calls for 1 to 119 only move the bar; the call with 120 also re-enables browseBtn
        /// and resets downLoadBtn to its Download look, so the next click starts a new transfer.
        /// </summary>
        private void updataProcessBar(int cnt)
        {

            if (cnt == UpdateProgramImpl.recordCnt)//下载完成
            {
                browseBtn.Enabled = true; //下载完成后打开选择按钮
                downLoadBtn.Text = Language.Download;
                downLoadBtn.Style = UIStyle.Green;
                downLoadBtn.Symbol = 57490;
            }
            prbDownload.Value = cnt;
        }
        //发送App侧通讯帧
        private void sendAppDataFrame(AppDataFrame frame)
        {
            // Text-frame sender: the frame goes out as the string from ToTxdString and is counted
            // as sent at once, with no reply read here. Clearing the input buffer first drops
            // unread bytes so they cannot be mistaken for a reply to this frame.
            if (this.serialPort1.IsOpen)
            {
                string str = frame.ToTxdString();

                serialPort1.DiscardInBuffer();//清除缓冲区
                serialPort1.Write(str);
                UpdateProgramImpl.IsSucess = true;
            }
            else
            {
                // With the port closed, nothing is sent and IsSucess is left unchanged; only an
                // info line is logged.
                LogUtil.Info(this.serialPort1.PortName + Language.IsNotOpen);
            }
        }

        //发送boot侧通讯帧
        private void sendBootDataFrame(BootDataFrame frame)
        {
            // Byte-frame sender with a reply check. Under a lock on serialPort1, it writes the
            // frame, waits the configured delay, reads every byte then waiting, and parses them as
            // one BootDataFrame. The reply's CID1-CID3 triple sets UpdateProgramImpl.IsSucess: RFB
            // is success, and if the sent frame was RFL its data area is also stored as
            // PackageLen; WFB is accepted as well; RFN and any other triple are failures that log
            // both frames as ASCII and show an error box. Example: send RFL, get RFB with two data
            // bytes, and PackageLen is set from them with IsSucess true.
            try
            {
                Monitor.Enter(this.serialPort1);
                if (this.serialPort1.IsOpen)
                {
                    //清除缓冲区
                    this.serialPort1.DiscardOutBuffer();
                    //获取字符串
                    byte[] data = frame.DataFrameToByteArray();
                    this.serialPort1.Write(data, 0, data.Length);
                    //延时
                    UpdateProgramImpl.Delay(Convert.ToUInt32(ConfigurationManager.AppSettings["delay"]));
                    // Only bytes already received count; they are read in one call and parsed as a
                    // whole.
                    if (this.serialPort1.BytesToRead != 0)
                    {
                        //读取字符串
                        byte[] recData = new byte[this.serialPort1.BytesToRead];
                        this.serialPort1.Read(recData, 0, recData.Length);

                        //将字符串解析成帧协议
                        BootDataFrame recFrame = BootDataFrame.Parse(recData, false);
                        //响应帧正常
                        if (recFrame.CID1 == 'R' && recFrame.CID2 == 'F' && recFrame.CID3 == 'B')
                        {
                            //判断是否是询问代码长度的响应帧
                            if (frame.CID1 == 'R' && frame.CID2 == 'F' && frame.CID3 == 'L')
                            {
                                //长度赋值数据区字节数，供后续使用
                                UpdateProgramImpl.PackageLen = BootDataFrame.byteToInt16(recFrame.Data);
                            }
                            UpdateProgramImpl.IsSucess = true;
                        }
                        else if (recFrame.CID1 == 'W' && recFrame.CID2 == 'F' && recFrame.CID3 == 'B') //广播帧
                        {
                            //不处理
                            UpdateProgramImpl.IsSucess = true;
                        }
                        else if (recFrame.CID1 == 'R' && recFrame.CID2 == 'F' && recFrame.CID3 == 'N')
                        {
                            UpdateProgramImpl.IsSucess = false;
                            this.browseBtn.Enabled = true;
                            LogUtil.Error(Language.Send + Encoding.ASCII.GetString(data));
                            LogUtil.Error(Language.Receivce + Encoding.ASCII.GetString(recData));
                            UIMessageBox.ShowError(Language.ResponseErr);
                        }
                        else
                        {
                            UpdateProgramImpl.IsSucess = false;
                            this.browseBtn.Enabled = true;
                            LogUtil.Error(Language.Send + Encoding.ASCII.GetString(data));
                            LogUtil.Error(Language.Receivce + Encoding.ASCII.GetString(recData));
                            UIMessageBox.ShowError(Language.UnknownErr);
                        }
                    }
                    else
                    {
                        // No bytes yet: one more 50 ms wait and a second read. IsSucess is cleared
                        // first, so it stays false unless this second read finds an RFB reply.
                        UpdateProgramImpl.Delay(50);
                        UpdateProgramImpl.IsSucess = false;
                        if (this.serialPort1.BytesToRead != 0)
                        {
                            //二次读取，确认无响应
                            byte[] recData = new byte[this.serialPort1.BytesToRead];
                            this.serialPort1.Read(recData, 0, recData.Length);

                            BootDataFrame recFrame = BootDataFrame.Parse(recData, false);
                            //响应帧正常
                            if (recFrame.CID1 == 'R' && recFrame.CID2 == 'F' && recFrame.CID3 == 'B')
                            {
                                UpdateProgramImpl.IsSucess = true;
                            }
                            else if (recFrame.CID1 == 'R' && recFrame.CID2 == 'F' && recFrame.CID3 == 'N')
                            {
                                UpdateProgramImpl.IsSucess = false;
                                this.browseBtn.Enabled = true;
                                LogUtil.Error(Language.Send + Encoding.ASCII.GetString(data));
                                LogUtil.Error(Language.Receivce + Encoding.ASCII.GetString(recData));
                                UIMessageBox.ShowError(Language.ResponseErr);
                            }
                            else
                            {
                                UpdateProgramImpl.IsSucess = false;
                                this.browseBtn.Enabled = true;
                                LogUtil.Error(Language.Send + Encoding.ASCII.GetString(data));
                                LogUtil.Error(Language.Receivce + Encoding.ASCII.GetString(recData));
                                UIMessageBox.ShowError(Language.UnknownErr);
                            }
                        }
                        else
                        {
                            // Still no reply after both waits: the frame counts as failed and
                            // browseBtn is re-enabled. Only log lines are written in this case; no
                            // message box is shown.
                            UpdateProgramImpl.IsSucess = false;
                            this.browseBtn.Enabled = true;
                            LogUtil.Error(Language.Send + Encoding.ASCII.GetString(data));
                            LogUtil.Error(Language.PortNoData);
                        }
                    }

                }
                else
                {
                    // Closed port: nothing is written and IsSucess keeps its previous value.
                    LogUtil.Info(Language.IsNotOpen + Language.SendDataFail);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the delay, the write, the read or the parse marks the frame
                // as failed; the exception is logged serialized as JSON.
                UpdateProgramImpl.IsSucess = false;
                this.browseBtn.Enabled = true;
                LogUtil.Error(Language.SendDataFail + JsonConvert.SerializeObject(ex));
            }
            finally { Monitor.Exit(this.serialPort1); }
        }
        /// <summary>
        /// Startup: checkSerialPort both tests for ports and binds the list, which initConfig then
        /// selects from. With no port found, the user may go on anyway or close the form. Going on
        /// starts the refresh timer, with the first tick after 5000 ms and then one every 1000 ms.
        /// </summary>
        private void MainFrm_Load(object sender, EventArgs e)
        {
            if (!checkSerialPort())//没检测到串口 提示是否需要更新
            {
                if (UIMessageDialog.ShowAskDialog(this, Language.NoCheckPortAsk, UIStyle.Blue))
                {
                    initConfig();
                    checkSerialPortTimer = new System.Threading.Timer(new System.Threading.TimerCallback(updateSerialPortList), null, 5000, 1000);
                }
                else
                {
                    // Declining closes the form before any settings or timer exist, so FormClosed
                    // sees a null timer.
                    Close();
                }
            }
            else
            {
                initConfig();
                checkSerialPortTimer = new System.Threading.Timer(new System.Threading.TimerCallback(updateSerialPortList), null, 5000, 1000);
            }
        }


        /// <summary>
        /// Timer callback on a thread-pool thread that rebuilds the port list from the registry
        /// every second. The SERIALCOMM key holds one value per port; its data, not its name, is
        /// the port name such as COM3, and those data strings are collected.
        /// </summary>
        private void updateSerialPortList(object state)
        {
            //1.创建本地电脑的注册表对象，以便于访问
            RegistryKey LM = Registry.LocalMachine;

            //2.访问 COM
            RegistryKey rkHardware = LM.OpenSubKey("HARDWARE");
            RegistryKey rkDeviceMap = rkHardware.OpenSubKey("DEVICEMAP");
            RegistryKey rkSerialCommKey = rkDeviceMap.OpenSubKey("SERIALCOMM");
            rkHardware.Close();
            rkDeviceMap.Close();
            // With no SERIALCOMM key, the list shown is left as it was.
            if (rkSerialCommKey == null) return;

            //3.串口名称
            List<String> strArr = new List<String>();
            string[] ValueRegist = rkSerialCommKey.GetValueNames();

            //获取具体串口的数量
            int key_count = rkSerialCommKey.ValueCount;

            // A key with no values also leaves the previous list in place.
            if (key_count > 0)
            {
                for (int i = 0; i < key_count; i++)
                {
                    strArr.Add(rkSerialCommKey.GetValue(ValueRegist[i]).ToString());
                }
                // The timer runs on a thread-pool thread: the list is bound on the form's thread,
                // and the chosen port stays chosen while it is listed.
                BeginInvoke(new Action(() =>
                {
                    object selected = PortCmb.SelectedItem;
                    PortCmb.DataSource = strArr; //绑定串口列表
                    if (selected != null) PortCmb.SelectedItem = selected;
                }));
            }
            rkSerialCommKey.Close();
        }


        /// <summary>
        /// 查询串口是否存在
        /// </summary>
        /// <param name="commPort"></param>
        /// <returns></returns>
        private Boolean QueryCommPort(string commPort)
        {
            // Returns true only when a SERIALCOMM value's data equals commPort exactly, case
            // included. A missing key or any registry error is caught, logged as a missing port,
            // and gives false.
            try
            {
                //1.创建本地电脑的注册表对象，以便于访问
                RegistryKey LM = Registry.LocalMachine;

                //2.访问 COM
                RegistryKey rkHardware = LM.OpenSubKey("HARDWARE");
                RegistryKey rkDeviceMap = rkHardware.OpenSubKey("DEVICEMAP");
                RegistryKey rkSerialCommKey = rkDeviceMap.OpenSubKey("SERIALCOMM");

                string[] valueName = rkSerialCommKey.GetValueNames();

                //获取具体串口的数量
                int key_count = rkSerialCommKey.ValueCount;
                for (int i = 0; i < key_count; i++)
                {
                    if (rkSerialCommKey.GetValue(valueName[i]).ToString() == commPort) return true;
                }
            }
            catch
            {
                LogUtil.Error(string.Format("{0}" + Language.PortNotExist, commPort));
            }
            return false;
        }

        //打开串口
        private void OpenSerialCom()
        {
            // Two paths with the same settings. A closed port is first checked against the
            // registry and left closed if not listed. An open port is closed and reopened so the
            // new settings take effect.
            if (!this.serialPort1.IsOpen)
            {
                if (!QueryCommPort(config.portName))
                {
                    LogUtil.Error(string.Format("{0}" + Language.PortNotExist, config.portName));
                    return;
                }
                // Settings must be set before Open. The buffers are 1024*304 = 311,296 bytes for
                // reading and 2048*1025 = 2,099,200 bytes for writing. Reads wait up to 2200 ms
                // and writes up to 4000 ms before timing out.
                try
                {
                    //端口号
                    this.serialPort1.PortName = config.portName;
                    //通信速率
                    this.serialPort1.BaudRate = config.baudRate;
                    //校验位
                    this.serialPort1.Parity = config.parity;
                    //数据位
                    this.serialPort1.DataBits = config.dataBits;
                    //停止位
                    this.serialPort1.StopBits = config.stopBits;
                    //串口缓冲区的大小
                    this.serialPort1.ReadBufferSize = 1024 * 304;
                    ////超时时间
                    ////读数据超时时间
                    this.serialPort1.ReadTimeout = 2200;
                    ////写数据超时时间
                    this.serialPort1.WriteTimeout = 4000;
                    //写数据的大小
                    this.serialPort1.WriteBufferSize = 2048 * 1025;
                    //打开串口
                    this.serialPort1.Open();
                    if (this.serialPort1.IsOpen) LogUtil.Info(Language.OpenPortSucess);
                }
                catch (System.UnauthorizedAccessException)
                {
                    // An UnauthorizedAccessException from Open is shown to the user as a port in
                    // use; other errors are only logged. Either way the port stays closed, which
                    // okBtn_Click checks afterwards.
                    string errMsg = string.Format("{0}" + Language.PortIsUsed, serialPort1.PortName);
                    UIMessageBox.ShowError(errMsg);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message);
                }
            }
            else
            {
                try
                {
                    //检测串口是否打开
                    if (this.serialPort1.IsOpen)
                    {
                        LogUtil.Info(Language.OpenPortSucess);
                        //关闭串口
                        serialPort1.Close();
                        if (!this.serialPort1.IsOpen) LogUtil.Info(Language.PortClosed);
                    }

                    //端口号
                    this.serialPort1.PortName = config.portName;
                    //通信速率
                    this.serialPort1.BaudRate = config.baudRate;
                    //校验位
                    this.serialPort1.Parity = config.parity;
                    //数据位
                    this.serialPort1.DataBits = config.dataBits;
                    //停止位
                    this.serialPort1.StopBits = config.stopBits;
                    //串口缓冲区的大小
                    this.serialPort1.ReadBufferSize = 1024 * 304;
                    ////超时时间
                    ////读数据超时时间
                    this.serialPort1.ReadTimeout = 2200;
                    ////写数据超时时间
                    this.serialPort1.WriteTimeout = 4000;
                    //写数据的大小
                    this.serialPort1.WriteBufferSize = 2048 * 1025;

                    //打开串口
                    this.serialPort1.Open();
                    if (this.serialPort1.IsOpen) LogUtil.Info(Language.OpenPortSucess);
                }
                catch (Exception ex)
                {
                    // On failure the registry is checked again, so the log can tell a removed port
                    // from other errors.
                    if (!QueryCommPort(config.portName))
                    {
                        LogUtil.Error(string.Format("{0}" + Language.PortNotExist, config.portName));
                    }
                    else LogUtil.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs once on the UI thread at load. It binds the registry port list to PortCmb directly
        /// and returns whether at least one port was found; it also returns false when the
        /// SERIALCOMM key is absent.
        /// </summary>
        private Boolean checkSerialPort()
        {

            //1.创建本地电脑的注册表对象，以便于访问
            RegistryKey LM = Registry.LocalMachine;

            //2.访问 COM
            RegistryKey rkHardware = LM.OpenSubKey("HARDWARE");
            RegistryKey rkDeviceMap = rkHardware.OpenSubKey("DEVICEMAP");
            RegistryKey rkSerialCommKey = rkDeviceMap.OpenSubKey("SERIALCOMM");
            if (rkSerialCommKey == null) return false;

            //3.串口名称
            List<String> strArr = new List<String>();
            string[] ValueRegist = rkSerialCommKey.GetValueNames();

            //获取具体串口的数量
            int key_count = rkSerialCommKey.ValueCount;

            if (key_count > 0)
            {
                for (int i = 0; i < key_count; i++)
                {
                    strArr.Add(rkSerialCommKey.GetValue(ValueRegist[i]).ToString());
                }
                PortCmb.DataSource = strArr; //绑定串口列表
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Restores defaults, used at load and by resetBtn: labels from Language, the first listed
        /// port, 19200 baud, 8 data bits, one stop bit, no parity and the first pack, all copied
        /// into config. browseBtn and downLoadBtn end disabled until okBtn opens the port.
        /// </summary>
        private void initConfig()
        {
            //初始化文本
            ulbPort.Text = Language.SerialPort;
            ulbBaudrate.Text = Language.BaudRate;
            ulbParity.Text = Language.Parity;
            ulbDatabits.Text = Language.DataBits;
            ulbStopbits.Text = Language.StopBits;
            ulbPacknum.Text = Language.PackNum;
            ugbProgram.Text = Language.ProgramUpdate;
            settingCbg.Text = Language.Setting;
            okBtn.Text = Language.Open;
            resetBtn.Text = Language.Reset;
            ulbChoosefile.Text = Language.ChooseFile;
            downLoadBtn.Text = Language.Download;

            //串口默认设置
            Selectedrbt.Checked = true;
            if (PortCmb.Items.Count != 0) PortCmb.SelectedItem = PortCmb.Items[0];

            baudrateCmb.DataSource = ConfigurationManager.AppSettings["baudrate"].Split(new char[] { ',' });
            // The baud and data-bit lists are strings split from comma-separated app settings, so
            // each default is chosen by its text. Example: a setting of "9600,19200,115200" gives
            // three items and "19200" is selected; the default only matches when the setting lists
            // that exact text.
            baudrateCmb.SelectedItem = 19200.ToString();

            dataBitCmb.DataSource = ConfigurationManager.AppSettings["databit"].Split(new char[] { ',' });
            dataBitCmb.SelectedItem = 8.ToString();

            // Stop bits and parity list every enum member, so the selected items can be cast
            // straight back to the enum types below.
            stopBitCmb.DataSource = Enum.GetValues(typeof(System.IO.Ports.StopBits));
            stopBitCmb.SelectedItem = System.IO.Ports.StopBits.One;

            parityCmb.DataSource = Enum.GetValues(typeof(System.IO.Ports.Parity));
            parityCmb.SelectedItem = System.IO.Ports.Parity.None;


            //Pack连接
            JArray packArray = JArray.Parse(ConfigurationManager.AppSettings["PackList"]);
            DataTable dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("value");
            foreach (var packObj in packArray)
            {
                var row = dt.NewRow();
                row["name"] = packObj["name"].ToString(); //pack1......
                row["value"] = packObj["value"].ToString(); //53......
                dt.Rows.Add(row);
            }
            packCmb.DataSource = dt;
            packCmb.DisplayMember = "name";
            packCmb.SelectedIndex = 0;


            config.portName = this.PortCmb.Text;
            config.baudRate = int.Parse(baudrateCmb.SelectedItem.ToString());
            config.dataBits = int.Parse(dataBitCmb.SelectedItem.ToString());
            config.stopBits = (System.IO.Ports.StopBits)stopBitCmb.SelectedItem;
            config.parity = (System.IO.Ports.Parity)parityCmb.SelectedItem;
            DataRowView selectedPack = (DataRowView)packCmb.SelectedItem;
            config.packIndex = int.Parse(selectedPack.Row.ItemArray[1].ToString());

            // Selectedrbt was just checked, so after a reset automatic pack looping is off.
            if (Selectedrbt.Checked) config.IsAutoLoopPack = false;
            else config.IsAutoLoopPack = true;


            browseBtn.Enabled = false;          //还未设置配置不能选择下载文件
            downLoadBtn.Enabled = false;        //还未设置配置也不能下载
            // Publishes the settings to the download code; okBtn_Click publishes them again after
            // opening the port.
            UpdateProgramImpl.config = config;

        }
        /// <summary>
        /// Toggles on its own text. Open locks the settings, copies them into config and opens the
        /// port. Close unlocks them, disables file choice and download, and closes the port. At
        /// open, Download is enabled only if a file path is already shown.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            if (okBtn.Text == Language.Open)
            {
                okBtn.Text = Language.Close;
                okBtn.Style = UIStyle.Red;
                resetBtn.Enabled = false;
                browseBtn.Enabled = true;
                PortCmb.Enabled = false;
                baudrateCmb.Enabled = false;
                packCmb.Enabled = false;
                parityCmb.Enabled = false;
                stopBitCmb.Enabled = false;
                dataBitCmb.Enabled = false;
                if (!string.IsNullOrEmpty(txtFilePath.Text)) downLoadBtn.Enabled = true;
                //赋值
                DataRowView selectedPack = (DataRowView)packCmb.SelectedItem;
                packIndex = int.Parse(selectedPack.Row.ItemArray[1].ToString());

                //串口设置
                config.portName = this.PortCmb.Text;
                config.baudRate = int.Parse(baudrateCmb.SelectedItem.ToString());
                config.dataBits = int.Parse(dataBitCmb.SelectedItem.ToString());
                config.stopBits = (System.IO.Ports.StopBits)stopBitCmb.SelectedItem;
                config.parity = (System.IO.Ports.Parity)parityCmb.SelectedItem;
                config.packIndex = packIndex;
                if (Selectedrbt.Checked) config.IsAutoLoopPack = false;
                else config.IsAutoLoopPack = true;

                //串口设置
                OpenSerialCom();
                LogUtil.Info(Language.ConfigInfo + JsonConvert.SerializeObject(config));
                // okBtn.Text already reads Close at this point, so the recursive call that follows
                // runs the Close branch once and returns the form to the Open state.
                UpdateProgramImpl.config = config;
                // A port that did not open puts the form back in its closed state.
                if (!serialPort1.IsOpen) okBtn_Click(sender, e);
            }
            else
            {
                okBtn.Text = Language.Open;
                okBtn.Style = UIStyle.Green;
                resetBtn.Enabled = true;
                PortCmb.Enabled = true;
                browseBtn.Enabled = false;          //还未设置配置不能选择下载文件
                downLoadBtn.Enabled = false;        //还未设置配置也不能下载
                baudrateCmb.Enabled = true;
                packCmb.Enabled = true;
                parityCmb.Enabled = true;
                stopBitCmb.Enabled = true;
                dataBitCmb.Enabled = true;
                // The port is closed only when open; the download is not stopped in this branch.
                if (serialPort1.IsOpen)
                {
                    //关闭串口
                    serialPort1.Close();
                    if (!this.serialPort1.IsOpen) LogUtil.Info(Language.PortClosed);
                }
            }

        }

        /// <summary>
        /// Reapplies the initConfig defaults; okBtn_Click disables this button while the port is
        /// open.
        /// </summary>
        private void resetBtn_Click(object sender, EventArgs e)
        {
            initConfig();
        }

        /// <summary>
        /// Loads the image only for names containing .ehex. The filter also lists .hex, but such
        /// files get a type error and downLoadBtn is left as it was, while the path box still shows
        /// the chosen name. The parsed bytes go to UpdateProgramImpl.programData. A read failure is
        /// shown and logged with the exception as JSON.
        /// </summary>
        private void browseBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Filter = string.Format("{0}(*.ehex;*.hex)|*.ehex;*.hex|{1}(*.*)|*.*", Language.ProgramFile, Language.AllFile);

            DialogResult result = file.ShowDialog();
            if (result == DialogResult.Cancel) return;
            try
            {
                txtFilePath.Text = file.FileName;
                if (file.FileName.Contains(".ehex"))
                {
                    UpdateProgramImpl.programData = SourceDealUtil.getValidBytesDataFromFile(file.FileName);
                    downLoadBtn.Enabled = true;
                }
                else
                {
                    UIMessageBox.ShowError(Language.FileTypeErr);
                    LogUtil.Warn(Language.FileTypeErr);
                }
            }
            catch (Exception ex)
            {
                UIMessageBox.ShowError(Language.FileLoadErr);
                LogUtil.Error(Language.FileLoadErr + JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Toggles on its text, like okBtn. Download switches to Cancel, locks file choice and
        /// calls downLoadProgram. Cancel restores the idle look and calls stopDownloadProgram. The
        /// normal finish is handled in updataProcessBar.
        /// </summary>
        private void downLoadBtn_Click(object sender, EventArgs e)
        {
            if (downLoadBtn.Text == Language.Download)
            {
                downLoadBtn.Text = Language.Cancel;
                downLoadBtn.Style = UIStyle.Gray;
                downLoadBtn.Symbol = 61666;
                browseBtn.Enabled = false;
                update.downLoadProgram();
            }
            else
            {
                downLoadBtn.Text = Language.Download;
                downLoadBtn.Style = UIStyle.Green;
                downLoadBtn.Symbol = 57490;
                browseBtn.Enabled = true;
                update.stopDownloadProgram();
            }

        }

        private void MainFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The port-list timer and the download are stopped before the port is closed and
            // disposed.
            if (checkSerialPortTimer != null) checkSerialPortTimer.Dispose();
            update.stopDownloadProgram();
            this.serialPort1.Close();
            this.serialPort1.Dispose();
            // Application.Exit ends the message loop, so the whole program closes with this form.
            Application.Exit();
        }

        /// <summary>
        /// 重写监听事件
        /// 主要是监听串口可热插拔，无法监听串口的情况
        /// 监听串口的情况由单独的线程完成。
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Acts only while okBtn shows Close, that is, after the user opened the port, and only
            // on the message and wParam values tested below; every message still reaches
            // base.WndProc.
            try
            {
                if (okBtn.Text == Language.Close)
                {
                    if (m.Msg == 0x0219)
                    {
                        if (m.WParam.ToInt32() == 0x0007)
                        {
                            //串口热插拔，关闭监测并更新提示
                            try
                            {
                                // A port no longer listed has been removed; an open port that is
                                // still listed is kept as it is.
                                if (!QueryCommPort(serialPort1.PortName)) throw new System.IO.IOException(serialPort1.PortName + Language.PortNotExist);
                                if (!serialPort1.IsOpen) serialPort1.Open();//打开关闭后的串口,确定是否可恢复--恢复则继续；卸载则创建新串口线程
                            }
                            catch (Exception)
                            {
                                // A removed port, or any failure of Open, is treated as the port
                                // having been removed: the port is closed, okBtn goes back to Open
                                // and the download stops.
                                UIMessageBox.ShowError(Language.PortIsUninstall);
                                // okBtn is reset to Open, but the settings controls stay locked
                                // and resetBtn stays disabled; the next okBtn click takes the Open
                                // branch.
                                serialPort1.Close();//关闭串口
                                okBtn.Text = Language.Open;
                                okBtn.Style = UIStyle.Green;
                                update.stopDownloadProgram();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the handler are logged and do not stop the message from reaching
                // base.WndProc.
                LogUtil.Error(ex.Message);
            }
            base.WndProc(ref m);
        }
    }
}
