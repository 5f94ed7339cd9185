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

            // Only the first argument is read and is passed to MainFrm; starting with no arguments
            // throws before any window opens.
            Application.Run(new MainFrm(args[0]));
        }
    }
}
