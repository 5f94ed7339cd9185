using System;
using System.Windows.Forms;
using FirmwareUpdate;
using FirmwareUpdate.Config;

namespace FirmwareUpdate
{
    static class Program
    {

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Only the first argument, the language, is read; with none the form starts in Chinese.
            Application.Run(args.Length > 0 ? new MainFrm(args[0]) : new MainFrm());
        }
    }
}
