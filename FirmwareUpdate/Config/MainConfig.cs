/*
 * Holds serial-port settings plus a pack index and a loop flag; UpdateProgramImpl reads only
 * packIndex, as the address byte of its reset frame.
 */
using System.IO.Ports;

namespace FirmwareUpdate.Config
{
    public class MainConfig
    {
        public string portName { get; set; }

        public int baudRate { get; set; }

        public StopBits stopBits { get; set; }

        public Parity parity
        {
            get;
            set;
        }

        public int dataBits { get; set; }

        public int packIndex { get; set; }

        public bool IsAutoLoopPack { get; set; }
    }
}
