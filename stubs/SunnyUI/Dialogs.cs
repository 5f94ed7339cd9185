// Stand-in for the SunnyUI message boxes (Sunny.UI): modal Windows Forms message boxes whose
// captions follow UILocalizeHelper.
using System.Windows.Forms;

namespace Sunny.UI
{
    public static class UILocalizeHelper
    {
        internal static string InfoTitle = "提示";
        internal static string ErrorTitle = "错误";
        internal static string AskTitle = "询问";

        public static void SetEN()
        {
            InfoTitle = "Info";
            ErrorTitle = "Error";
            AskTitle = "Ask";
        }

        public static void SetCH()
        {
            InfoTitle = "提示";
            ErrorTitle = "错误";
            AskTitle = "询问";
        }
    }

    public static class UIMessageBox
    {
        /// <summary>
        /// showMask dims the owner in the real library; a message box here is modal either way.
        /// </summary>
        public static void Show(string text, bool showMask)
        {
            MessageBox.Show(text, UILocalizeHelper.InfoTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(string text)
        {
            ShowError(text, true);
        }

        public static void ShowError(string text, bool showMask)
        {
            MessageBox.Show(text, UILocalizeHelper.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    public static class UIMessageDialog
    {
        /// <summary>
        /// Asks a Yes/No question; true for Yes.
        /// </summary>
        public static bool ShowAskDialog(IWin32Window owner, string text, UIStyle style)
        {
            return MessageBox.Show(owner, text, UILocalizeHelper.AskTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}

namespace Sunny.UI.Win32
{
    /// <summary>
    /// The program only names this namespace in a using.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
