namespace FirmwareUpdate.DataFrame
{
    /// <summary>
    /// 参数数据控制信息
    /// </summary>
    public struct ParaInfo
    {
        /// <summary>
        /// AppDataFrame sends 4 bytes for 4, 2 bytes for 2, and only the low byte for any other
        /// value.
        /// </summary>
        public int ByteNum;//数据长度 B8、S16、I18
        public int Value;//数据值
    }
}
