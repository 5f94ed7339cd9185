/*
 * Checks three things on the firmware-update side. An .ehex file is turned into the bytes of its
 * data records. The ASCII AppDataFrame carries the pack address and big-endian parameters. The
 * binary BootDataFrame is built and parsed with its marks, length and checksum. A boot frame here
 * is four ':' marks, CID1 to CID3, a big-endian LEN, a 2-byte address, the data, a 2-byte checksum
 * and four CRs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FirmwareUpdate.Config;
using FirmwareUpdate.DataFrame;
using FirmwareUpdate.Service.Impl;
using FirmwareUpdate.Utils;
using Xunit;

namespace FirmwareUpdate.Tests
{
    public class FrameTests
    {
        [Fact]
        public void ChosenFileGivesTheDataBytesOfItsDataRecordsInOrder()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ehex");
            // Only type 00 records give bytes: 01 A2 FF from the first and 80 7F from the second.
            // The 04, 05 and 01 records contribute nothing, whatever their fields hold.
            File.WriteAllLines(path, new[] { ":020000040800F2", ":0300000001A2FF5B", ":02000300807F7C", ":0400000508000131BD", ":00000001FF" });
            try
            {
                Assert.Equal(new byte[] { 0x01, 0xA2, 0xFF, 0x80, 0x7F }, SourceDealUtil.getValidBytesDataFromFile(path));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void AppFramesCarryThePackAddressLengthCheckBigEndianInfoAndChecksum()
        {
            // ResetFrame is non-public, so it is reached by reflection. packIndex 1 appears as ADR
            // 01 in the expected frame.
            UpdateProgramImpl.config = new MainConfig { packIndex = 1 };
            var reset = (AppDataFrame)typeof(UpdateProgramImpl)
                .GetMethod("ResetFrame", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new UpdateProgramImpl(), null);
            Assert.Equal("~26014645A006010600FC66\r", reset.ToTxdString());
            var fourBytes = new AppDataFrame(0x26, 0x45, new ParaInfo { ByteNum = 4, Value = 0x12345678 }) { ADR = 1 };
            // A 4-byte parameter gives length field 8008, which is 8 hex characters, followed by
            // the bytes 12 34 56 78 in that order.
            Assert.Equal("~26014645800812345678FBF0\r", fourBytes.ToTxdString());
        }

        static byte[] Reply(params byte[] data)
        {
            var frame = new BootDataFrame('R', 'F', 'B', data);
            frame.LEN = (short)data.Length;
            return frame.DataFrameToByteArray();
        }

        [Fact]
        public void ParseReadsAGoodReply()
        {
            byte[] bytes = Reply(0x02, 0x00);
            // LEN 00 02 sits at bytes 7 and 8, the address 00 00 at 9 and 10, and the data 02 00
            // at 11 and 12. That gives 2 + 17 = 19 bytes in all.
            Assert.Equal(new byte[] { 0x3A, 0x3A, 0x3A, 0x3A, 0x52, 0x46, 0x42, 0x00, 0x02, 0x00, 0x00, 0x02, 0x00, 0xFF, 0x22, 0x0D, 0x0D, 0x0D, 0x0D }, bytes);
            BootDataFrame frame = BootDataFrame.Parse(bytes);
            Assert.Equal("RFB", new string(new[] { frame.CID1, frame.CID2, frame.CID3 }));
            // The data bytes 02 00 read big-endian give 0x0200, which is the 512-byte packet size.
            Assert.Equal(512, BootDataFrame.byteToInt16(frame.Data));
        }

        [Fact]
        public void PacketWhoseByteSumPassesFFFFKeepsAChecksumTheParserAccepts()
        {
            // The sum of 512 bytes of 0x80 is 65536, just past 0xFFFF, so the checksum must
            // survive the overflow.
            var packet = new BootDataFrame('W', 'F', 'D', Enumerable.Repeat((byte)0x80, 512).ToArray());
            packet.LEN = 512;
            BootDataFrame parsed = BootDataFrame.Parse(packet.DataFrameToByteArray());
            Assert.Equal(512, parsed.Data.Count);
        }

        /// <summary>
        /// Index 4 is CID1 'R'. Index 8 is the low byte of LEN, so 3 no longer matches the 2 data
        /// bytes. Index 12 is a data byte, which breaks only the checksum. Index 18 is the last CR.
        /// </summary>
        [Theory]
        [InlineData(0, (byte)'!', "Format error(SOI)")]
        [InlineData(4, (byte)'X', "Format error(CID1)")]
        [InlineData(8, (byte)0x03, "Format error(LEN)")]
        [InlineData(12, (byte)0x01, "Frame Checksum error")]
        [InlineData(18, (byte)0x0A, "Format error(EOI)")]
        public void ParseRejectsABrokenReply(int index, byte value, string error)
        {
            byte[] bytes = Reply(0x02, 0x00);
            bytes[index] = value;
            Assert.Equal(error, Assert.Throws<Exception>(() => BootDataFrame.Parse(bytes)).Message);
        }
    }
}
