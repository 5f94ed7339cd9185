/*
 * Checks the ASCII-hex DataFrame without any window. A request's parameters are packed big-endian
 * after the header. A reply is read back into its header fields and typed INFO values. Corrupting
 * the start mark, the length check or the payload is rejected with a distinct message.
 */
using System;
using FirmwareUpdate.DataFrame;
using Xunit;

namespace BatteryMonitor.Tests
{
    /// <summary>
    /// The frame every BatteryMonitor job sends and reads; it runs without WPF.
    /// </summary>
    public class DataFrameTests
    {
        // VER 21, ADR 03, CID2 00, INFO 2024-12-13 14:15:16 then 0x012C; length field D012.
        const string Reply = "~21034600D01207E80C0D0E0F10012CF9AC\r";

        [Fact]
        public void RequestPacksOneTwoAndFourByteParametersBigEndian()
        {
            var frame = new DataFrame(0x21, 0x42, 3,
                new ParaInfo { ByteNum = 1, Value = 0x12 },
                new ParaInfo { ByteNum = 2, Value = 0x3456 },
                new ParaInfo { ByteNum = 4, Value = 0x789ABCDE });
            // INFO is 12 3456 789ABCDE, 7 bytes or 14 hex characters, so the length field is 200E:
            // 0x00E is 14, with 2 as its check nibble.
            Assert.Equal("~21034642200E123456789ABCDEFA67\r", frame.ToTxdString());
        }

        [Fact]
        public void ParseReadsTheFieldsAndBigEndianInfo()
        {
            DataFrame frame = DataFrame.Parse(Reply);
            Assert.Equal(FrameDirection.Response, frame.Direction);
            Assert.Equal(0x21, frame.VER);
            Assert.Equal(3, frame.ADR);
            Assert.Equal(0x00, frame.CID2);
            // LENGTH counts hex characters of INFO: 0x012 is 18, which is 9 bytes, 7 for the date
            // and 2 for the value.
            Assert.Equal(18, frame.LENGTH);
            Assert.Equal(new DateTime(2024, 12, 13, 14, 15, 16), frame.GetDateTime(0, 7));
            Assert.Equal(300, frame.GetIntData(7, 2));
        }

        /// <summary>
        /// Index 9 is the check nibble of D012, so only the length check fails. Index 14 lies
        /// inside 07E8 in INFO, so the length still matches and only the checksum fails.
        /// </summary>
        [Theory]
        [InlineData(0, '!', "Format error(SOI)")]
        [InlineData(9, 'E', "Length CRC error")]
        [InlineData(14, '8', "Frame Checksum error")]
        public void ParseRejectsABrokenReply(int index, char value, string error)
        {
            char[] text = Reply.ToCharArray();
            text[index] = value;
            Assert.Equal(error, Assert.Throws<Exception>(() => DataFrame.Parse(new string(text))).Message);
        }
    }
}
