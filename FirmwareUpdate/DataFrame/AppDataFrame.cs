/*
 * Builds an ASCII-hex command frame. The constructor packs ParaInfo values big-endian into INFO
 * and sets LENGTH. ToTxdString then renders VER, ADR, CID1, CID2, the length word from
 * getLengthCRC and INFO as two hex digits per byte, appends a 16-bit checksum over those
 * characters and wraps the text in SOI and EOI. The constructor never sets ADR, so callers assign
 * it before ToTxdString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FirmwareUpdate.DataFrame
{
    public class AppDataFrame
    {
        public const byte SOI = 0x7E;
        /// <summary>
        /// 版本号
        /// </summary>
        public Byte VER;
        /// <summary>
        /// 地址
        /// </summary>
        public Byte ADR = 0;

        public const byte CID1 = 0x46;
        /// <summary>
        /// 数据类型 CID2:D
        /// </summary>
        public Byte CID2;
        /// <summary>
        /// LENGTH：LCHKSUM（4位)+(INFO数据长度)
        /// </summary>
        public int LENGTH;
        /// <summary>
        /// 数据  用户需要发送的内容
        /// </summary>
        private List<byte> INFO;
        /// <summary>
        /// 校验码
        /// </summary>
        public UInt16 CHECKSUM;
        /// <summary>
        /// 结束标志
        /// </summary>
        public const byte EOI = 0x0d;

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment;

        public AppDataFrame()
        { }

        public AppDataFrame(byte ver, byte cid2, params ParaInfo[] paraArray)
        {
            VER = ver;
            CID2 = cid2;
            if (paraArray.Length == 0)
            {
                LENGTH = 0;
                INFO = null;
            }
            else
            {
                INFO = new List<byte>();
                // Each value goes out most significant byte first. ByteNum 4 emits four bytes, 2
                // emits two, and any other count, 1 included, emits only the low byte: Value
                // 0x01020304 with ByteNum 2 gives 03 04.
                foreach (var parInfo in paraArray)
                {
                    //如果是4个字节，传4个字节
                    //如果是两个字节传两个字节
                    //如果是一个字节则传一个字节
                    if (parInfo.ByteNum == 4)
                    {
                        INFO.Add((byte)((parInfo.Value >> 24) & 0xFF));
                        INFO.Add((byte)((parInfo.Value >> 16) & 0xFF));
                    }
                    if (parInfo.ByteNum == 2 || parInfo.ByteNum == 4)
                    {
                        INFO.Add((byte)((parInfo.Value >> 8) & 0xFF));
                    }
                    INFO.Add((byte)((parInfo.Value) & 0xFF));
                }
                // Each INFO byte becomes two hex characters in ToTxdString, so LENGTH counts
                // characters: three one-byte parameters give LENGTH 6.
                LENGTH = (Int16)(INFO.Count * 2);
            }
        }

        /// <summary>
        /// 转成通讯协议
        /// </summary>
        /// <returns></returns>
        public string ToTxdString()
        {
            StringBuilder result = new StringBuilder();
            result.AppendFormat("{0:X2}", VER);
            result.AppendFormat("{0:X2}", ADR);
            result.AppendFormat("{0:X2}", CID1);
            result.AppendFormat("{0:X2}", CID2);
            // The low 12 bits carry LENGTH and the top nibble its check digit, so LENGTH 6 is sent
            // as A006.
            result.AppendFormat("{0:X4}", getLengthCRC(LENGTH));
            if (INFO != null)
            {
                foreach (var bit in INFO)
                    result.AppendFormat("{0:X2}", bit);
            }


            // Sums the character codes of everything after SOI, keeps the sum mod 0x10000 and
            // negates it in 16 bits; a sum of 0 yields 0x10000, which the UInt16 cast turns into
            // 0.
            int ret = 0;
            var commstr = result.ToString();
            for (int i = 0; i < commstr.Length; i++)
            {
                char ch = commstr[i];
                ret += ch;
            }

            ret %= 0x10000;
            ret = (~ret & 0xFFFF) + 1;

            result.AppendFormat("{0:X4}", (UInt16)ret);
            // SOI and EOI are added after the checksum so they stay outside it.
            result.Insert(0, (char)SOI);
            result.Append((char)EOI);
            return result.ToString();
        }

        /// <summary>
        /// Adds the low three nibbles of len, negates the sum mod 16 and places it in bits 12-15
        /// above len's low 12 bits. For len 6 the sum is 6, ~6 &amp; 0xF is 9, plus 1 gives 0xA,
        /// result 0xA006.
        /// </summary>
        private static int getLengthCRC(int len)
        {
            int ret = 0;
            int lenData = len;
            for (int i = 0; i < 3; i++)//取LENGTH的低3个半字节相加
            {
                ret += lenData & 0x000F;
                lenData = lenData >> 4;
            }
            ret = ret % 0x10;
            //和取反加1 
            ret = ~ret;
            ret = ret & 0x0F;
            ret = ret + 1;
            //合成LCHKSUM,LENID = LENID;
            int final = len & 0xFFF;
            final += ret << 12;

            // When the nibble sum is a multiple of 16 the digit is 15 + 1 = 16, and this mask
            // drops the carry so the top nibble is 0.
            return final & 0xFFFF;
        }
    }
}
