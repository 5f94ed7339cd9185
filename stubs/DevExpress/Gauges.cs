// Stand-in for DevExpress.Xpf.Gauges, with only the members BatteryMonitor uses: the digital gauge
// shows its text, and a range value holds a number.
using System.Windows.Controls;

namespace DevExpress.Xpf.Gauges
{
    public class DigitalGaugeControl : TextBlock
    {
        public SevenSegmentsView SymbolView { get; set; }
    }

    public class SevenSegmentsView
    {
    }

    public struct RangeValue
    {
        public RangeValue(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }
}
