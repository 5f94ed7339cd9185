/*
 * Holds the outcome of one exchange: the frame sent, the text received, and an error message that
 * defaults to empty.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;

namespace BatteryMonitor
{
    public class CommResult
    {
        public DataFrame RequestFrame;
        public string RecieveStr;
        public string ErrMsg;

        public CommResult(DataFrame request, string recieve, string errMsg = "")
        {
            RequestFrame = request;
            RecieveStr = recieve;
            ErrMsg = errMsg;
        }
    }
}
