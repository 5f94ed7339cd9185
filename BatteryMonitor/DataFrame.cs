/*
 * Builds, serializes and parses the ASCII-hex frames of a serial protocol. A frame is '~', then
 * VER, ADR, CID1 and CID2 as two hex digits each, a four-digit length word whose top nibble checks
 * the lower twelve bits, the INFO payload, a four-digit checksum and a carriage return. The
 * parameter constructor packs values into INFO for a request, ToTxdString turns that into wire
 * text, and the two view methods render that text for display. Parse goes the other way, checking
 * each field and throwing on a mismatch, after which the Get* readers decode INFO by byte offset.
 * getLengthCRC and getFrameCRC serve both directions.
 */
using System;
using FirmwareUpdate.DataFrame;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BatteryMonitor;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BatteryMonitor
{
    public class DataFrame
    {
        public enum ReqWarnType { First, Next, ResendCurrent };

        public const byte SOI = 0x7E;
        public const byte CID1 = 0x46;
        public const byte EOI = 0x0D;

        public const byte RTN_NoneErr = 0x00;
        public const byte RTN_VersionErr = 0x01;
        public const byte RTN_CheckSumErr = 0x02;
        public const byte RTN_LenCheckErr = 0x03;
        public const byte RTN_CID2Err = 0x04;
        public const byte RTN_FormatErr = 0x05;
        public const byte RTN_InvaidDataErr = 0x06;
        public const byte RTN_AddrGroupErr = 0x07;
        public const byte RTN_MemExternalErr = 0x08;

        /// <summary>
        /// Set to Request by the parameter constructor and to Response by Parse.
        /// </summary>
        public FrameDirection Direction;

        public byte VER;
        public int ADR = 0;
        public byte CID2;
        /// <summary>
        /// Counts INFO characters on the wire, not bytes: in the default encoding each byte is two
        /// hex digits, so a 6-byte payload gives 12. Only the low twelve bits are sent, and the top
        /// nibble carries the length check.
        /// </summary>
        public int LENGTH;
        /// <summary>
        /// Stays null for a request without parameters and for a parsed frame with zero LENGTH, yet
        /// the Get* readers index it directly, so they need a frame that carries data.
        /// </summary>
        List<byte> INFO;
        public ushort CHECKSUM;
        public string Comment;

        public DataFrame()
        {

        }

        public DataFrame(byte ver, byte cid2, int adr = 0, params ParaInfo[] paraArray)
        {
            Direction = FrameDirection.Request;
            VER = ver;
            CID2 = cid2;
            ADR = adr;

            if (paraArray.Length == 0)
            {
                LENGTH = 0;
                INFO = null;
            }
            else
            {
                INFO = new List<byte>();
                foreach (ParaInfo info in paraArray)
                {
                    // Values go out most significant byte first. ByteNum 4 adds four bytes, 2 adds
                    // two, and any other count adds only the low byte, so Value 0x1234 with
                    // ByteNum 1 sends 0x34.
                    if (info.ByteNum == 4)
                    {
                        INFO.Add((byte)(info.Value >> 24));
                        INFO.Add((byte)(info.Value >> 16));
                    }
                    if (info.ByteNum == 2 || info.ByteNum == 4)
                    {
                        INFO.Add((byte)(info.Value >> 8));
                    }
                    INFO.Add((byte)info.Value);
                }
                LENGTH = (Int16)(INFO.Count * 2);
          
            }
        }

        //method
        public static DataFrame Parse(string frameStr,bool isAscInfo = false)
        {
            DataFrame frame = new DataFrame();
            frame.Direction = FrameDirection.Response;

            //SOI
            if (frameStr[0] != '~')
                throw new Exception("Format error(SOI)");

            //VER
            frame.VER = Convert.ToByte(frameStr.Substring(1, 2), 16);
            
            //ADR
            byte adr = Convert.ToByte(frameStr.Substring(3, 2), 16);
            if (!(adr == frame.ADR))
                frame.ADR = adr;

            //CID1
            byte cid1 = Convert.ToByte(frameStr.Substring(5, 2), 16);
            if (cid1 != CID1)
                throw new Exception("Format error(CID1)");

            //CID2
            frame.CID2 = Convert.ToByte(frameStr.Substring(7, 2), 16);

            //LENGTH CRC and LENGTH
            frame.LENGTH = Convert.ToInt16(frameStr.Substring(9, 4), 16);
            // Convert.ToInt16 reads digits above 7FFF as negative, so "F00C" gives -4084; masking
            // with 0xffff restores 0xF00C before the comparison with getLengthCRC.
            frame.LENGTH &= 0xffff;
            int checkLen = getLengthCRC(frame.LENGTH & 0x0fff);
            if (frame.LENGTH !=checkLen)
                throw new Exception("Length CRC error");
            frame.LENGTH &= 0x0fff;

            //INFO
            if (frame.LENGTH > 0)
            {
                frame.INFO = new List<byte>();
                // In the default mode INFO starts at index 13 as hex pairs, giving LENGTH/2 bytes.
                // With isAscInfo, each of the LENGTH characters is stored as its own byte code.
                // Both modes consume LENGTH characters, so the checksum starts at 13 + LENGTH
                // either way.
                if (isAscInfo == false)
                {
                    for (int i = 0; i < frame.LENGTH / 2; i++)
                    {
                        frame.INFO.Add(Convert.ToByte(frameStr.Substring(13 + 2 * i, 2), 16));
                    }
                }
                else
                {
                    for (int i = 0; i < frame.LENGTH; i++)
                    {
                        frame.INFO.Add((byte)frameStr[13 + i]);
                    }
                }
            }


            //FRAME CRC
            frame.CHECKSUM = Convert.ToUInt16(frameStr.Substring(13 + frame.LENGTH, 4), 16);
            if (frame.CHECKSUM != getFrameCRC(frameStr))
                throw new Exception("Frame Checksum error");

            //EOI
            if (frameStr[frameStr.Length - 1] != EOI)
                throw new Exception("Format error(EOI)");
       
            return frame;
        }

        public string ToTxdString()
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.AppendFormat("{0:X2}", VER);
            strBuilder.AppendFormat("{0:X2}", ADR);
            strBuilder.AppendFormat("{0:X2}", DataFrame.CID1);
            strBuilder.AppendFormat("{0:X2}", CID2);
            strBuilder.AppendFormat("{0:X4}", getLengthCRC(LENGTH));
            if (INFO != null)
            {
                foreach (byte data in INFO)
                    strBuilder.AppendFormat("{0:X2}", data);
            }

            // The sum is taken before '~' is inserted, so it covers VER through INFO only. That is
            // the same span getFrameCRC reads, from index 1 up to the checksum digits.
            int sum = 0;
            foreach(char ch in strBuilder.ToString())
            {
                sum += ch;

            }
            sum = sum % 65536;
            // Two's complement of the 16-bit sum, so the body sum plus the checksum is 0 mod
            // 65536; a sum of 0x1234 gives 0xEDCC.
            sum = (~sum & 0xffff) + 1;
            strBuilder.AppendFormat("{0:X4}", (ushort)sum);

            strBuilder.Insert(0,'~');
            strBuilder.Append('\r');
            return strBuilder.ToString();
        }

        public string ToViewHexString()
        {
            StringBuilder strBuilder = new StringBuilder();
            string frameStr = ToTxdString();

            foreach (char ch in frameStr)
            {
                // Each frame character becomes its code as two hex digits and a space, so '~'
                // shows as "7E " and the final carriage return as "0D ".
                strBuilder.AppendFormat("{0:X2} ", (int)ch);
            }

            return strBuilder.ToString();
        }

        public string ToViewAscString()
        {
            const char space = ' ';
            StringBuilder strbuilder = new StringBuilder();
            string framestr = ToTxdString();
            foreach (char ch in framestr)
            {
                // The carriage return is shown as '$', and two spaces after every character give
                // each one three columns, the same width per character as the hex view.
                if (ch != '\r')
                    strbuilder.Append(ch);
                else
                    strbuilder.Append('$');

                strbuilder.Append(space);
                strbuilder.Append(space);
            }

            return strbuilder.ToString();
        }





        //General function

        static int getLengthCRC(int len)
        {
            // Adds the three nibbles of the 12-bit length, takes the result mod 16, then negates
            // it in four bits. For len 0x00C the sum is 12, ~12 & 0xF is 3, and adding one gives
            // 4, so the result is 0x400C. A nibble sum that is a multiple of 16 yields 0x10, which
            // the final mask drops, leaving a top nibble of 0.
            int crc = 0;
            int tmp = len;
            for (int i = 0; i < 3; i++)
            {
                crc += tmp & 0x0f;
                tmp >>= 4;
            }
            crc %= 16;
            crc = ~crc;
            crc &= 0x0f;
            crc++;
            int rtn = len & 0xfff;
            rtn += crc << 12;
            return rtn & 0xffff;
        }

        static int getFrameCRC(string frameStr)
        {
            int sum = 0;
            // Skips the '~' at index 0 and the last five characters, which are the four checksum
            // digits and the carriage return.
            for (int i = 1; i < frameStr.Length - 5; i++)
                sum += frameStr[i];
            sum %= 65536;
            sum = (~sum & 0xffff) + 1;
            return sum;
        }

        public static string GetReturnMessage(byte RTN_code)
        {
            string str;

            switch (RTN_code)
            {
                case RTN_NoneErr:
                    // Messages for the named codes are looked up by key in the application's
                    // resource dictionary, so their text depends on the loaded resources.
                    str = (string)Application.Current.Resources["DataFrame_CommResNormal"];
                    break;

                case RTN_VersionErr:
                    str = (string)Application.Current.Resources["DataFrame_ProtocolVerError"];
                    break;
                case RTN_CheckSumErr:
                    str = (string)Application.Current.Resources["DataFrame_DataCheckError"];
                    break;
                case RTN_LenCheckErr:
                    str = (string)Application.Current.Resources["DataFrame_LenCheckError"];
                    break;
                case RTN_CID2Err:
                    str = (string)Application.Current.Resources["DataFrame_CommandNoSupport"];
                    break;
                case RTN_FormatErr:
                    str = (string)Application.Current.Resources["DataFrame_DataFormatError"];
                    break;
                case RTN_InvaidDataErr:
                    str = (string)Application.Current.Resources["DataFrame_DataInvalid"];
                    break;
                case RTN_AddrGroupErr:
                    str = (string)Application.Current.Resources["DataFrame_AddressError"];
                    break;
                case RTN_MemExternalErr:
                    str = (string)Application.Current.Resources["DataFrame_FlashError"];
                    break;
                default:
                    // Codes 0x80 to 0xEF are reported as user defined, and any other unnamed code
                    // as undefined.
                    if (RTN_code >= 0x80 && RTN_code <= 0xEF)
                        str = "User Defined RTN error";
                    else
                        str = "Undefined RTN Error";
                    break;
            }
            return str;
        }

        public int GetByteData(int loc)
        {
            return INFO[loc];
        }

        public int GetIntData(int start, int byteNum)
        {
            // Reads byteNum bytes from INFO, most significant first, so 0x01 0x2C gives 300. Four
            // bytes with the top bit set come out negative in an int.
            if (byteNum > 4)
                throw new Exception("Not Supported");

            int result = 0;
            for (int i = 0; i < byteNum; i++)
            {
                result <<= 8;
                result |= INFO[start + i];
            }
            return result;
        }

        public float GetFloatData(int start, int byteNum)
        {
            // Uses the same big-endian assembly as GetIntData but in a long, with no size check,
            // and returns the integer as a float without scaling.
            long result = 0;
            for (int i = 0; i < byteNum; i++)
            {
                result <<= 8;
                result |= INFO[start + i];
            }
            return result;
        }

        public string GetStringData(int start, int charNum)
        {
            StringBuilder strBuild = new StringBuilder();
            for (int i = 0; i < charNum; i++)
            {
                // Each byte becomes the char with that code; GetTextData below does the same
                // through a char array.
                strBuild.Append((char)INFO[start + i]);
            }
            return strBuild.ToString();
        }

        public DateTime GetDateTime(int start, int byteNum)
        {
            // The layout is a two-byte big-endian year, then month, day, hour, minute and second
            // at one byte each. Out-of-range values make the DateTime constructor throw.
            if (byteNum != 7)
                throw new Exception("Illeagle byte Num for DateTime");

            int year = GetIntData(start, 2);
            int month = INFO[start + 2];
            int day = INFO[start + 3];

            int hour = INFO[start + 4];
            int minute = INFO[start + 5];
            int second = INFO[start + 6];

            return new DateTime(year, month, day, hour, minute, second);
        }

        public string GetTextData(int start, int charNum)
        {
            char[] temp = new char[charNum];
            for (int i = 0; i < charNum; i++)
            {
                temp[i] = (char)INFO[start + i];
            }
            return new String(temp);
        }

        public string GetText()
        {
            char[] temp = new char[INFO.Count];
            // Array.Copy widens each byte to the char with the same code, which turns the whole
            // INFO list into text.
            Array.Copy(INFO.ToArray(), temp, INFO.Count);
            return new String(temp);
        }

    }
}
