using System;
using System.ComponentModel;

namespace BatteryMonitor
{
    /// <summary>
    /// Base of the variables the windows bind to: each setter raises PropertyChanged under its own
    /// name, as StudioCtrl does.
    /// </summary>
    public class StudioVar : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }

    /// <summary>
    /// One polled meter value, shown as VarValue in VarUnit; the raw value times VarScale.
    /// </summary>
    public class DigitVar : StudioVar
    {
        public string VarName { get; set; }
        public string VarUnit { get; set; }
        public float VarScale { get; set; }

        private float varValue = float.NaN;
        public float VarValue
        {
            get { return varValue; }
            set { varValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VarValue")); }
        }
    }

    /// <summary>
    /// One polled state; an active warning or protection has a non-zero StateValue.
    /// </summary>
    public class StateVar : StudioVar
    {
        public string StateName { get; set; }
        public string SignalType { get; set; }

        private int stateValue;
        public int StateValue
        {
            get { return stateValue; }
            set { stateValue = value; OnPropertyChanged(new PropertyChangedEventArgs("StateValue")); }
        }
    }

    /// <summary>
    /// A parameter: an int or byte parameter, an adjust parameter, or a bit group whose byte is
    /// GroupData.
    /// </summary>
    public class ParaIntVar : StudioVar
    {
        public int ParaIndex { get; set; }
        public string VarName { get; set; }
        public string VarUnit { get; set; }
        public decimal VarScale { get; set; }

        private decimal varValue;
        public decimal VarValue
        {
            get { return varValue; }
            set { varValue = value; OnPropertyChanged(new PropertyChangedEventArgs("VarValue")); }
        }

        private int groupData;
        public int GroupData
        {
            get { return groupData; }
            set { groupData = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupData")); }
        }

        /// <summary>
        /// Sets the shown value from the raw integer; a temperature is raw * scale in tmprType,
        /// shown in VarUnit.
        /// </summary>
        public void SetRaw(int raw, string tmprType)
        {
            decimal value = raw * VarScale;
            if (tmprType != null && Temperature.GetType(VarUnit) != Temperature.TmprType.NonTmpr)
                value = Temperature.Get(VarUnit, value, tmprType);
            VarValue = value;
        }

        /// <summary>
        /// The raw integer of the shown value: value / scale, a temperature first turned from
        /// VarUnit into tmprType.
        /// </summary>
        public int ConvertBack(string tmprType)
        {
            decimal value = VarValue;
            if (tmprType != null && Temperature.GetType(VarUnit) != Temperature.TmprType.NonTmpr)
                value = Temperature.Get(tmprType, value, VarUnit);
            return (int)Math.Round(value / VarScale);
        }
    }

    /// <summary>
    /// One bit of a bit group: VarValue reads and sets bit BitIndex of the group's GroupData.
    /// </summary>
    public class ParaBitVar : StudioVar
    {
        public string VarName { get; set; }
        public int BitIndex { get; set; }
        public ParaIntVar GroupParaVar { get; set; }

        public bool VarValue
        {
            get { return (GroupParaVar.GroupData & (1 << BitIndex)) != 0; }
            set
            {
                if (value)
                    GroupParaVar.GroupData |= 1 << BitIndex;
                else
                    GroupParaVar.GroupData &= ~(1 << BitIndex);
                OnPropertyChanged(new PropertyChangedEventArgs("VarValue"));
            }
        }
    }

    /// <summary>
    /// A remote control: bit BitIndex of control byte ByteIndex; an "OnOff" control is switched
    /// to StateValue.
    /// </summary>
    public class CtrlVar : StudioVar
    {
        public string CtrlName { get; set; }
        public string CtrlType { get; set; }
        public int ByteIndex { get; set; }
        public int BitIndex { get; set; }

        private bool stateValue;
        public bool StateValue
        {
            get { return stateValue; }
            set { stateValue = value; OnPropertyChanged(new PropertyChangedEventArgs("StateValue")); }
        }
    }
}
