using System.Windows;


namespace BatteryMonitor
{
    /// <summary>
    /// The codes are instance fields, not constants, so callers need an instance and cannot use
    /// them as switch case labels.
    /// </summary>
    public class ProtocolCommand
    {
        //读谣测数据，如温度、电流、电压等
        public byte CID2_TeleMeter = 0x42;

        //读遥信数据
        public byte CID2_TeleState = 0x44;

        //读取所有参数
        public byte CID2_GetAllParas = 0x47;

        //设置参数
        public byte CID2_SetPara = 0x49;

        //读取制造商信息
        public byte CID2_Manufacture = 0x51;

        //读取协议版本 和 协议簇 已过时CID2=0x4F
        public byte CID2_ProtocolVer = 0x4F;

        //读取时间
        public byte CID2_GetTime = 0x4D;
        public byte CID2_SetTime = 0x4E;

        //获取历史记录
        public byte CID2_GetHistoryData = 0x4B;

        //遥控
        public byte CID2_TeleCtrlExt = 0x45;
        //自动调零 自动校准
        public byte CID2_Adjust = 0xA0;
        //the parameters are not suggested to be changed by user,
        //so the command is for manufacturer use
        public byte CID2_SetAllParas = 0xA1;
        /// <summary>
        /// This has the same value as CID2_GetSN, so the two cannot be told apart by CID2 alone.
        /// </summary>
        public byte CID2_ScheduleRecord = 0xA2;
        public byte CID2_GetPacksNum = 0x90;

        //CID2= 0xA2先用于ScheduleRecord,后面改用get_SN
        public byte CID2_GetSN = 0xa2;
        public byte CID2_SetSN = 0xa3;
        public byte CID2_GetBatSN = 0xa4;
        public byte CID2_SetBatSN = 0xa5;
        public byte CID2_SetCanProtocol = 0xa6;
        public byte CID2_Set485Protocol = 0xa7;
    }
}
