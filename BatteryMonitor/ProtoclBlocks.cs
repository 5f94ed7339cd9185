/*
 * Plain data holders for protocol entries: a state block with a byte count and signal type, and a
 * meter block with a meter count, type and start index. Both expose public fields, which the
 * parameterized constructor sets and the empty one leaves at their defaults.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BatteryMonitor
{
    public class ProtoclStateBlock
    {
        public string Name;
        public bool NumFieldEnable;
        public int ByteNum;
        public int ByteNumAdjust;
        public string SignalType;
        public ProtoclStateBlock()
		{
			
		}
        /// <summary>
        /// ByteNumAdjust is not set here and keeps its default of 0.
        /// </summary>
        public ProtoclStateBlock(string name,Boolean numFieldEnable, int byteNum,string signalType)
		{
			this.Name = name;
			this.NumFieldEnable = numFieldEnable;
			this.ByteNum = byteNum;
			this.SignalType = signalType;
		}
    }
    public class ProtoclMeterBlock
    {
        public string Name;
        public bool NumFieldEnable;
        public int MeterNum;
        public string MeterType;
        public int MeterStart;
        public ProtoclMeterBlock()
		{
			
		}
        public ProtoclMeterBlock(string name, bool numFieldEnable, int meterNum, string meterType, int meterStart)
		{
			this.Name = name;
			this.NumFieldEnable = numFieldEnable;
			this.MeterNum = meterNum;
			this.MeterType = meterType;
			this.MeterStart = meterStart;
		}
    }
}
