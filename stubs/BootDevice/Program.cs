// Stand-in for the board's boot loader. It is opened on the far end of a pseudo-terminal pair and
// answers the frames FirmwareUpdate sends: RFL with the packet size, WFE, WFD (the data is kept at
// ADR * 32) and WFG, which writes the assembled image to the file named on the command line.
// The ASCII reset frame ("~...\r") gets no answer; a frame that does not parse gets RFN.
using System;
using System.Collections.Generic;
using System.IO;
using FirmwareUpdate.DataFrame;

namespace BootDevice
{
    class Program
    {
        const int PacketSize = 512;

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: BootDevice.exe <device-port> <image-file>");
                return 2;
            }
            var image = new List<byte>();
            var buffer = new List<byte>();
            var chunk = new byte[4096];
            using (var input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (var output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                int count;
                while ((count = input.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < count; i++) buffer.Add(chunk[i]);
                    byte[] frame;
                    while ((frame = TakeFrame(buffer)) != null)
                    {
                        byte[] reply = Answer(frame, image, args[1]);
                        if (reply != null)
                        {
                            output.Write(reply, 0, reply.Length);
                            output.Flush();
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Cuts one whole frame from the front of the buffer, or returns null until one has arrived.
        /// An ASCII frame runs to CR; a boot frame is its LEN plus 17 bytes.
        /// </summary>
        static byte[] TakeFrame(List<byte> buffer)
        {
            while (buffer.Count > 0 && buffer[0] != '~' && buffer[0] != ':')
                buffer.RemoveAt(0);
            if (buffer.Count == 0) return null;
            int length;
            if (buffer[0] == '~')
            {
                length = buffer.IndexOf(0x0D) + 1;
                if (length == 0) return null;
            }
            else
            {
                if (buffer.Count < 11) return null;
                length = ((buffer[7] << 8) | buffer[8]) + 17;
                if (buffer.Count < length) return null;
            }
            byte[] frame = buffer.GetRange(0, length).ToArray();
            buffer.RemoveRange(0, length);
            return frame;
        }

        static byte[] Answer(byte[] frame, List<byte> image, string imageFile)
        {
            if (frame[0] == '~') return null;
            BootDataFrame request;
            try
            {
                request = BootDataFrame.Parse(frame, false);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return Reply('N');
            }
            string command = new string(new[] { request.CID1, request.CID2, request.CID3 });
            switch (command)
            {
                case "RFL":
                    return Reply('B', (byte)(PacketSize >> 8), (byte)(PacketSize & 0xFF));
                case "WFE":
                    image.Clear();
                    return Reply('B');
                case "WFD":
                    int offset = BootDataFrame.getIntData(frame, 9, 2) * 32;
                    while (image.Count < offset + request.Data.Count) image.Add(0);
                    for (int i = 0; i < request.Data.Count; i++) image[offset + i] = request.Data[i];
                    return Reply('B');
                case "WFG":
                    File.WriteAllBytes(imageFile, image.ToArray());
                    Console.WriteLine("image written: {0} bytes", image.Count);
                    return Reply('B');
                default:
                    return Reply('N');
            }
        }

        static byte[] Reply(char cid3, params byte[] data)
        {
            var reply = new BootDataFrame('R', 'F', cid3, data);
            reply.LEN = (short)data.Length;
            return reply.DataFrameToByteArray();
        }
    }
}
