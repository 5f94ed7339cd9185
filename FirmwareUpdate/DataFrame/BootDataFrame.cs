/*
 * Builds and parses the binary bootloader frame: four ':' characters, CID1, CID2 and CID3,
 * big-endian 16-bit LEN and ADR, LEN data bytes, a 16-bit checksum and four 0x0D bytes, 17 bytes
 * plus the data. The checksum is the 16-bit two's complement of the byte sum from CID1 through the
 * last data byte. DataFrameToByteArray computes it when building, and Parse recomputes it through
 * getFrameCRC when reading. The constructor fills only the command bytes and Data, so LEN and ADR
 * must be set by the caller or by the three-argument overload before serializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FirmwareUpdate.DataFrame
{
    public class BootDataFrame
    {
        /// <summary>
        /// 帧头标示
        /// </summary>
        public const string SOI = "::::";
        /// <summary>
        /// 命令功能
        /// </summary>
        public char CID1 = 'W';
        /// <summary>
        /// 存储类型
        /// </summary>
        public char CID2 = 'E';
        /// <summary>
        /// 共同表示命令类型
        /// </summary>
        public char CID3 = 'D';
        /// <summary>
        /// 数据长度
        ///B0～B15－Data的长度。0～2048,单位为字节Data
        /// </summary>
        public Int16 LEN;
        /// <summary>
        /// 地址偏移
        /// </summary>
        public Int16 ADR;
        /// <summary>
        /// 数据
        /// </summary>
        public List<byte> Data;

        /// <summary>
        /// 校验码
        /// </summary>
        public UInt16 CHECKSUM;

        public const byte EOI1 = 0x0d;
        public const byte EOI2 = 0x0d;
        public const byte EOI3 = 0x0d;
        public const byte EOI4 = 0x0d;

        /// <summary>
        /// One shared OperateCommand instance supplies the codes Parse accepts.
        /// </summary>
        public static OperateCommand cmd = new OperateCommand();

        public BootDataFrame()
        { }

        /// <summary>
        /// LEN and ADR stay 0 here, and an empty data array leaves Data null rather than an empty
        /// list.
        /// </summary>
        public BootDataFrame(char cid1, char cid2, char cid3, params byte[] data)
        {
            CID1 = cid1;
            CID2 = cid2;
            CID3 = cid3;
            if (data.Length == 0)
            {
                Data = null;
            }
            else
            {
                Data = new List<byte>();
                foreach (var bt in data)
                    Data.Add(bt);
            }
        }

        /// <summary>
        /// 获取数据值，该数据以大端对齐保存需要按顺序读取
        /// </summary>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static int getIntData(byte[] values, int index, int count)
        {
            // Reads count bytes from index as a big-endian integer, so {0x12, 0x34} gives 0x1234 =
            // 4660; past four bytes the leading ones shift out of the int.
            int info = 0;
            for (int i = 0; i < count; i++)
            {
                info = info << 8;
                info = info | values[index];
                index++;
            }

            return info;
        }

        /// <summary>
        /// Validates fields in wire order and throws an Exception naming the first bad one; a
        /// buffer shorter than the header throws from the reads themselves before any check.
        /// </summary>
        public static BootDataFrame Parse(byte[] frameByte, bool isAscInfo = false)
        {
            BootDataFrame result = new BootDataFrame();
            //1.判断帧头
            if (Encoding.ASCII.GetString(frameByte, 0, 4) != SOI)
                throw new Exception("Format error(SOI)");

            result.CID1 = Convert.ToChar(frameByte[4]);
            if (result.CID1 != cmd.CID1_Read && result.CID1 != cmd.CID1_Write)
                throw new Exception("Format error(CID1)");

            result.CID2 = Convert.ToChar(frameByte[5]);
            if (result.CID2 != cmd.CID2_Eprom && result.CID2 != cmd.CID2_Flash)
                throw new Exception("Format error(CID2)");

            result.CID3 = Convert.ToChar(frameByte[6]);
            // The write-enable request carries CID2_Eprom as its CID3; a refusal carries CID3_N.
            if (result.CID3 != cmd.CID3_B && result.CID3 != cmd.CID3_D && result.CID3 != cmd.CID3_L && result.CID3 != cmd.CID3_G && result.CID3 != cmd.CID3_N && result.CID3 != cmd.CID2_Eprom)
                throw new Exception("Format error(CID3)");

            // LEN is read from bytes 7 and 8 and must equal the buffer length minus the 17 framing
            // bytes, so extra or missing bytes fail here; a 17-byte buffer means no data. ADR at
            // bytes 9 and 10 is never read.
            result.LEN = (short)getIntData(frameByte, 7, 2);
            if (result.LEN != (frameByte.Length - 17))
                throw new Exception("Format error(LEN)");

            // With LEN 0 Data stays null, matching what the constructor gives an empty payload.
            if (result.LEN > 0)
            {
                result.Data = new List<byte>();
                if (!isAscInfo)
                {
                    for (int i = 0; i < result.LEN; i++)
                    {
                        result.Data.Add(frameByte[11 + i]);
                    }
                }
                else
                {
                    for (int i = 0; i < result.LEN; i++)
                    {
                        result.Data.Add(frameByte[11 + i]);
                    }
                }
            }

            // The stored checksum sits right after the data, at 11 + LEN, and is compared with the
            // sum recomputed over the received bytes.
            result.CHECKSUM = (UInt16)getIntData(frameByte, 11 + result.LEN, 2);
            if (result.CHECKSUM != getFrameCRC(frameByte))
                throw new Exception("Frame Checksum error");
            // The terminators occupy 13 + LEN through 16 + LEN, the last index of a buffer that
            // passed the LEN check.
            if (frameByte[13 + result.LEN] != EOI1 ||
                frameByte[14 + result.LEN] != EOI2 ||
                frameByte[15 + result.LEN] != EOI3 ||
                frameByte[16 + result.LEN] != EOI4)
                throw new Exception("Format error(EOI)");
            return result;
        }

        /// <summary>
        /// Uses the same big-endian fold as getIntData over the whole list, so {0x02, 0x00} gives
        /// 512.
        /// </summary>
        public static int byteToInt16(List<byte> data)
        {
            int info = 0;
            for (int i = 0; i < data.Count; i++)
            {
                info = info << 8;
                info = info | data[i];
            }
            return info;
        }


        /// <summary>
        /// Sums Length - 10 bytes from index 4, which in a full frame covers CID1 through the last
        /// data byte and skips SOI, checksum and EOI. An 'R','F','L' frame with LEN and ADR 0 sums
        /// to 0xE4 and yields 0xFF1C.
        /// </summary>
        public static int getFrameCRC(byte[] byteSource)
        {
            int sum = 0;
            int index = 4;
            for (int i = 0; i < (byteSource.Length - (4 + 6)); i++)
            {
                sum += byteSource[index];
                index++;
            }
            sum %= 0x10000;
            sum = ~(sum) + 1;
            sum = sum & 0xFFFF;
            return sum;
        }

        /// <summary>
        ///完整的数据帧转换成Byte
        /// </summary>
        /// <returns></returns>
        public byte[] DataFrameToByteArray()
        {
            // SOI is inserted in front only after the checksum is computed, so its bytes never
            // enter the sum.
            char[] temp = SOI.ToCharArray();
            byte[] result = new byte[temp.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                result[i] = (byte)temp[i];
            }

            List<byte> listTemp = new List<byte>();
            listTemp.Add((byte)CID1);
            listTemp.Add((byte)CID2);
            listTemp.Add((byte)CID3);
            // LEN and ADR go out high byte first, the order getIntData reads them back. LEN is
            // written as stored, so it must already match Data's count for the frame to pass
            // Parse's LEN check.
            listTemp.Add((byte)((LEN >> 8) & 0xFF));
            listTemp.Add((byte)((LEN) & 0xFF));
            listTemp.Add((byte)((ADR >> 8) & 0xFF));
            listTemp.Add((byte)((ADR) & 0xFF));
            // A null Data adds nothing, which with LEN 0 gives a 17-byte frame.
            if (Data != null)
            {
                listTemp.AddRange(Data);
            }
            int sum = 0;
            for (int i = 0; i < listTemp.Count; i++)
            {
                sum += listTemp[i];
            }
            // Sum modulo 0x10000, as getFrameCRC does, then the two's complement cut to 16 bits.
            sum %= 0x10000;
            sum = ~(sum) + 1;
            sum = sum & 0xFFFF;
            // The checksum is stored high byte first, ahead of the four EOI bytes.
            listTemp.Add((byte)((sum >> 8) & 0xFF));
            listTemp.Add((byte)((sum) & 0xFF));

            listTemp.InsertRange(0, result);
            listTemp.Add(EOI1);
            listTemp.Add(EOI2);
            listTemp.Add(EOI3);
            listTemp.Add(EOI4);
            return listTemp.ToArray();
        }

        /// <summary>
        ///完整的数据帧转换成Byte
        /// </summary>
        /// <returns></returns>
        public byte[] DataFrameToByteArray(int index,int offset,int count)
        {
            char[] temp = SOI.ToCharArray();
            byte[] result = new byte[temp.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                result[i] = (byte)temp[i];
            }

            List<byte> listTemp = new List<byte>();
            // This overload overwrites LEN and ADR with count and offset, so the header describes
            // exactly the slice sent.
            LEN = (Int16)count;
            ADR = (Int16)offset;
            listTemp.Add((byte)CID1);
            listTemp.Add((byte)CID2);
            listTemp.Add((byte)CID3);
            listTemp.Add((byte)((LEN >> 8) & 0xFF));
            listTemp.Add((byte)((LEN) & 0xFF));
            listTemp.Add((byte)((ADR >> 8) & 0xFF));
            listTemp.Add((byte)((ADR) & 0xFF));
            byte[] dataArray = new byte[count];
            // Copies count bytes of Data starting at index; Data must be non-null and hold index +
            // count bytes, or CopyTo throws.
            Data.CopyTo(index, dataArray, 0, count);
            listTemp.AddRange(dataArray);
            // Sum modulo 0x10000, as getFrameCRC and the other overload do.
            int sum = 0;
            for (int i = 0; i < listTemp.Count; i++)
            {
                sum += listTemp[i];
            }
            sum %= 0x10000;
            // The UInt16 cast keeps the low 16 bits, the same result as the & 0xFFFF mask in the
            // other overload.
            sum =(UInt16) (~(sum) + 1);
            listTemp.Add((byte)((sum >> 8) & 0xFF));
            listTemp.Add((byte)((sum) & 0xFF));

            listTemp.InsertRange(0, result);
            listTemp.Add(EOI1);
            listTemp.Add(EOI2);
            listTemp.Add(EOI3);
            listTemp.Add(EOI4);
            return listTemp.ToArray();
        }
    }
}
