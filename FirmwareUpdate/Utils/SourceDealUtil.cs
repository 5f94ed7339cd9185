/*
 * Turns a hex-record text file into one flat firmware byte array. It reads all lines, joins the
 * hex digits of each record's data field into one string, then parses that string two digits at a
 * time. The lines and the result are stored in static fields, so each call overwrites what the
 * previous call left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace FirmwareUpdate.Utils
{
    /// <summary>
    /// 源文件解析工具类
    /// </summary>
    public class SourceDealUtil
    {
        /// <summary>
        /// 源文件string类型缓存列表
        /// </summary>
        private static string[] fileBuffer;
        private static byte[] dataFrameBuffer;
        private static string[] FileBuffer
        {
            set { fileBuffer = value; }
            get { return fileBuffer; }
        }
        private static byte[] DataFrameBuffer
        {
            set { dataFrameBuffer = value; }
            get { return dataFrameBuffer; }
        }
        /// <summary>
        /// Returns the data fields of the data records (type 00) joined in file order. Addresses
        /// and checksums are never read.
        /// </summary>
        public static byte[] getValidBytesDataFromFile(string filePath)
        {
            FileBuffer = File.ReadAllLines(filePath, Encoding.Default);
            DataFrameBuffer = getBytesFromString(FileBuffer);
            return DataFrameBuffer;
        }
        private static string getValidDataFromString(int startIndex, int length, string dataLine)
        {
            // The count field gives bytes, and each byte is two hex digits. For example,
            // ":0300300002337A1E" has count "03", so 6 digits are taken from index 9, which gives
            // "02337A".
            int DataLen = Convert.ToInt32(dataLine.Substring(startIndex, length), 16) * 2;
            return dataLine.Substring(9, DataLen);
        }
        private static string dataLinesToString(string[] dataLines)
        {
            string str = String.Empty;
            // Every line must be at least 9 characters long. A blank or shorter line makes
            // Substring throw ArgumentOutOfRangeException.
            for (int i = 0; i < dataLines.Length; i++)
            {
                // Only data records carry image bytes; address, start and end records are passed over.
                if (dataLines[i].Substring(7, 2) != "00") continue;
                str += getValidDataFromString(1, 2, dataLines[i]);
            }            
            return str;
        }
        private static byte[] getBytesFromString(string[] fileBuffer)
        {
            List<byte> bytes = new List<byte>();
            string orignalData = dataLinesToString(fileBuffer);
            int startIndex = 0;
            // Each record adds an even number of digits, so the length divided by two counts every
            // byte.
            for(int i= 0;i< orignalData.Length/2;i++)
            {
                bytes.Add(Convert.ToByte(orignalData.Substring(startIndex, 2), 16));
                startIndex = startIndex + 2;
            }
            return bytes.ToArray();
        }
    }
}
