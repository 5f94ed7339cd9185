/*
 * Forwards messages to one static log4net logger named after the LogUtil type, one method per
 * level; where output goes depends on the log4net configuration, not on this class.
 */
namespace FirmwareUpdate.Utils
{
    public class LogUtil
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void Debug(string debug)
        {
            log.Debug(debug);
        }

        public static void Info(string info)
        {
            log.Info(info);
        }

        public static void Error(string error)
        {
            log.Error(error);
        }

        public static void Warn(string warn)
        {
            log.Warn(warn);
        }
    }
}
