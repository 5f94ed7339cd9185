/*
 * Switches the user-interface language at run time. Each method first sets the Sunny.UI library's
 * own built-in texts through UILocalizeHelper, then overwrites the static text members of Language
 * with English or Chinese strings. The last method called decides the text that later reads of
 * Language see. Both methods assign the same set of Language members, so switching never leaves
 * text from the previous language in any of them. A new member added to one method must also be
 * added to the other to keep that true.
 */
using Sunny.UI;
using Sunny.UI.Win32;

namespace FirmwareUpdate.Utils
{
    public class LanguageUtil
    {
        /// <summary>
        /// Puts English texts in place. The UI controls and the app's own messages then agree on
        /// one language.
        /// </summary>
        public static void SetEN()
        {
            // Switches the library's built-in control texts first, because the assignments below
            // only cover the app's own Language members.
            UILocalizeHelper.SetEN();
            Language.WinFrmTitle = "Firmware Update";
            Language.Setting = "Set";
            Language.SerialPort = "Port:";
            Language.BaudRate = "BaudRate:";
            Language.Parity = "Parity:";
            Language.DataBits = "DataBits:";
            Language.StopBits = "StopBits:";
            Language.PackNum = "Pack Num:";

            Language.Open = "Open";
            Language.Close = "Close";
            Language.Reset = "Reset";
            Language.ProgramUpdate = "Program Update";
            Language.Download = "Download";
            Language.Cancel = "Cancel";
            Language.ChooseFile = "Choose file";

            Language.ResponseErr = "Response error!";
            Language.UnknownErr = "Unknown error!";
            Language.NoCheckPortAsk = "No serial device detected. Are you sure to open the software?";

            Language.PortIsUsed = "Has been occupied by other programs! Please select another port!";

            Language.ProgramFile = "Program file";
            Language.AllFile = "All";
            Language.FileTypeErr = "File type error!";
            Language.FileLoadErr = "File load error!";

            Language.PortIsUninstall = "Device is unistalled";
            Language.IsNotOpen = "Not open";
            Language.PortNoData = "Receive data fail!";

            Language.Send = "Send:";
            Language.Receivce = "Receive:";
            Language.SendDataFail = "Send data fail!";

            Language.PortNotExist = "Port not exist!";
            Language.OpenPortSucess = "Open sucess!";
            Language.OpenPortFail = "Open fail!";
            Language.PortClosed = "Port is closed!";
            Language.ConfigInfo = "Config info:";
            // The {0} is a composite-format placeholder that is filled with the record number. The
            // Chinese text keeps the same placeholder, so one formatting call works for both
            // languages.
            Language.WriteRecordFail = "Write{0}th record fail,please try again！";
            Language.DownLoadSucess = "Success";
            Language.DownLoadFail = "Failed，please try again!";
            Language.FalshEnableFail = "Flash enable fail";
            Language.GetPackageCntFail = "Get package capacity fail";
            Language.CloseDownloadThread = "Close download thread!";
        }
        /// <summary>
        /// Puts Chinese texts in place. It mirrors SetEN member for member, and either method can
        /// be called again at any time to switch back.
        /// </summary>
        public static void SetCH()
        {
            UILocalizeHelper.SetCH();
            Language.WinFrmTitle = "固件更新";
            Language.Setting = "设置";
            Language.SerialPort = "串口号:";
            Language.BaudRate = "波特率:";
            Language.Parity = "校验位:";
            Language.DataBits = "数据位:";
            Language.StopBits = "停止位:";
            Language.PackNum = "Pack号:";

            Language.Open = "打开";
            Language.Close = "关闭";
            Language.Reset = "恢复默认";
            Language.ProgramUpdate = "程序更新";
            Language.Download = "下载";
            Language.Cancel = "取消";
            Language.ChooseFile = "选择文件";

            Language.ResponseErr = "响应出错";
            Language.UnknownErr = "未知错误";
            Language.NoCheckPortAsk = "未检测到串口设备，确定仍要打开软件？";

            Language.PortIsUsed = "已经被其他程序占用! 请选择其它端口!";

            Language.ProgramFile = "程序文件";
            Language.AllFile = "所有文件";
            Language.FileTypeErr = "文件类型错误！";
            Language.FileLoadErr = "文件加载失败！";

            Language.PortIsUninstall = "串口设备已被拔出";
            Language.IsNotOpen = "未被打开";
            Language.PortNoData = "未收到串口响应数据";

            Language.Send = "发送：";
            Language.Receivce = "接收：";
            Language.SendDataFail = "无法发送数据！";

            Language.PortNotExist = "端口不存在！";
            Language.OpenPortSucess = "打开端口成功！";
            Language.OpenPortFail = "打开端口失败！";
            Language.PortClosed = "端口已关闭！";

            Language.ConfigInfo = "配置参数：";
            // Keeps the {0} placeholder that WriteRecordFail needs, as in the English text.
            Language.WriteRecordFail = "写入第{0}条数据出错，请重试！";
            Language.DownLoadSucess = "下载成功！";
            Language.DownLoadFail = "下载失败，请重试！";
            Language.FalshEnableFail = "Flash写使能失败！";
            Language.GetPackageCntFail = "获取包大小失败";
            Language.CloseDownloadThread = "关闭下载程序进程！";
        }
    }
}
