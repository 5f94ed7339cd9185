/*
 * Holds the interface texts of the current language as static string fields that the rest of the
 * program reads directly. Because they are static, one language applies to the whole application
 * domain at a time. Switching language means running the other setter, which overwrites every
 * field in place. Nothing here raises a change notice, so text already on screen keeps its old
 * value until it is read again.
 */
namespace FirmwareUpdate.Utils
{
    /// <summary>
    /// The texts of the current language; LanguageUtil.SetEN and SetCH assign every member.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Each field is null until one of the setters has run, so a caller that reads a text
        /// before then gets null rather than an empty string.
        /// </summary>
        public static string WinFrmTitle;
        public static string Setting;
        public static string SerialPort;
        public static string BaudRate;
        public static string Parity;
        public static string DataBits;
        public static string StopBits;
        public static string PackNum;
        public static string Open;
        public static string Close;
        public static string Reset;
        public static string ProgramUpdate;
        public static string Download;
        public static string Cancel;
        public static string ChooseFile;
        public static string ResponseErr;
        public static string UnknownErr;
        public static string NoCheckPortAsk;
        public static string PortIsUsed;
        public static string ProgramFile;
        public static string AllFile;
        public static string FileTypeErr;
        public static string FileLoadErr;
        public static string PortIsUninstall;
        public static string IsNotOpen;
        public static string PortNoData;
        public static string Send;
        /// <summary>
        /// Receivce is the name as it stands; the setters must use the same spelling.
        /// </summary>
        public static string Receivce;
        public static string SendDataFail;
        public static string PortNotExist;
        public static string OpenPortSucess;
        public static string OpenPortFail;
        public static string PortClosed;
        public static string ConfigInfo;
        public static string WriteRecordFail;
        public static string DownLoadSucess;
        public static string DownLoadFail;
        public static string FalshEnableFail;
        public static string GetPackageCntFail;
        public static string CloseDownloadThread;
    }
}
