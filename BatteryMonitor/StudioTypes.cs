namespace BatteryMonitor
{
    /// <summary>
    /// Raised by a dialog with the Comment of the frame it has just sent, so the owner can show
    /// the prompt that waits for the reply.
    /// </summary>
    public delegate void OpenPromptDialogEvent(string comment);

    public enum FrameDirection { Request, Response }

    public enum LinkStatusEnum { LINK_OFF, LINK_ON, LINKING, BREAKING }

    /// <summary>
    /// 交错: the scanned packs are asked in turn.
    /// </summary>
    public enum RemoteFreshMode { 交错 }

    public class ModuleInfo
    {
    }

    public class PackInfoVar
    {
    }

    public class CustomPotocolSwitchModel
    {
    }

    public class CommunicationRecord
    {
    }

    public class MaskTextBox : System.Windows.Controls.TextBox
    {
    }
}
