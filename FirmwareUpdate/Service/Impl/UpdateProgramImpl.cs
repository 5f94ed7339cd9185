/*
 * Runs a firmware download on a background thread through a fixed handshake: an AppDataFrame
 * reset, a length request, a write-enable request, one write frame per 512-byte packet of
 * programData, then an execute command. Small factory methods build each frame. Frames leave only
 * through the sendAppDataFrame and sendBootDataFrame delegates, and progress is reported through
 * the two progress delegates. The static IsSucess flag is how a step learns its reply: it is
 * cleared before each step and read after the send delegate returns, and nothing in this class
 * sets it true, so the sequence advances only when code outside it does. programData, config and
 * PackageLen are static and shared by all instances.
 */
using FirmwareUpdate.Config;
using FirmwareUpdate.DataFrame;
using FirmwareUpdate.Utils;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FirmwareUpdate.Service.Impl
{
    class UpdateProgramImpl : IUpdateProgram
    {
        /// <summary>
        /// 是否发送成功
        /// </summary>
        public static bool IsSucess = false;

        /// <summary>
        /// If a send delegate is null the frame is skipped, IsSucess stays false and the step is
        /// reported as failed.
        /// </summary>
        public Action<AppDataFrame> sendAppDataFrame = null;
        public Action<BootDataFrame> sendBootDataFrame = null;

        /// <summary>
        /// setProcessBarMaxNum receives the packet count, and updataProcessBar receives the index
        /// of the last acknowledged packet, or 0 when a download fails or is stopped.
        /// </summary>
        public Action<int> updataProcessBar = null;
        public Action<int> setProcessBarMaxNum = null;


        /// <summary>
        /// Packet size in bytes; getRealWriteFlashBytes pads the last packet to this length, and
        /// each write frame carries it as LEN.
        /// </summary>
        public static int PackageLen = 512;

        /// <summary>
        /// Set through ref by getRealWriteFlashBytes to the packet count of the latest download.
        /// </summary>
        public static int recordCnt = 0;

        /// <summary>
        /// Must hold the image before downLoadProgram runs; its length decides the packet count.
        /// </summary>
        public static byte[] programData = null;

        //升级线程
        private Thread thread = null;


        /// <summary>
        /// When set, its packIndex becomes the reset frame's ADR byte.
        /// </summary>
        public static MainConfig config = null;

        private OperateCommand command = new OperateCommand();

        [DllImport("kernel32.dll", EntryPoint = "GetTickCount")]
        private static extern uint GetTickCount();

        /// <summary>
        /// Waits ms milliseconds while pumping the message loop; the uint subtraction keeps the
        /// elapsed time right even when the tick counter wraps around.
        /// </summary>
        public static void Delay(uint ms)
        {
            uint Begin = GetTickCount();
            while (GetTickCount() - Begin < ms)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Returns at once while the sequence runs on the new thread. A failed handshake step shows
        /// an error box and logs it, a failed packet shows only its index, and a failed execute
        /// shows a plain failure box.
        /// </summary>
        public void downLoadProgram()
        {
            //开启线程去升级
            thread = new Thread(new ThreadStart(() =>
            {
                IsSucess = false;
                // Every download starts writing at offset 0.
                int addr = 0;
                // Only the reset goes out as the ASCII application frame; every later command is a
                // binary BootDataFrame.
                AppDataFrame resetDataFrame = ResetFrame();

                if (sendAppDataFrame != null)
                {
                    sendAppDataFrame(resetDataFrame);
                }
                // The 50 ms wait is the only pause before the flag is read, so the reset reply
                // must set IsSucess within that window.
                Delay(50);//等待复位完成
                //第一步请求传输码
                if (IsSucess)
                {
                    //第二步请求总的数据包数
                    IsSucess = false;
                    // Length request: 'R','F','L' with no data.
                    BootDataFrame reqWriteEnableFrame = ReqFlashDataLength();
                    if (sendBootDataFrame != null)
                    {
                        sendBootDataFrame(reqWriteEnableFrame);
                    }

                    //第三步命令Boot准备进入编程模式
                    if (IsSucess)
                    {
                        IsSucess = false;
                        // Write enable: 'W','F','E' with no data.
                        BootDataFrame intoFlashFrame = ReqWriteFlashEnable();
                        if (sendBootDataFrame != null)
                        {
                            sendBootDataFrame(intoFlashFrame);
                        }

                        //第四步应用程序代码传输
                        if (IsSucess)
                        {
                            IsSucess = false;

                            //将编译好的程序转成可以写入Flash的16进制的集合
                            var allWriteFlashBytes = getRealWriteFlashBytes(programData, ref recordCnt);
                            if (setProcessBarMaxNum != null)
                            {
                                setProcessBarMaxNum(allWriteFlashBytes.Count);
                            }
                            int index = 0;
                            // index advances only after a packet is acknowledged, so after the
                            // loop it equals the packet count exactly when every packet succeeded.
                            for (index = 0; index < allWriteFlashBytes.Count;)
                            {
                                // Each packet is sent with the running addr as its ADR.
                                BootDataFrame writeFlashFrame = ReqWriteFlash(addr, allWriteFlashBytes[index]);
                                if (sendBootDataFrame != null)
                                {
                                    sendBootDataFrame(writeFlashFrame);
                                }
                                // A failed packet ends the download: the error names the
                                // zero-based packet index, the bar resets to 0, and step five is
                                // skipped because index stays below the count.
                                if (!IsSucess)
                                {
                                    string err = string.Format(Language.WriteRecordFail, index);
                                    UIMessageBox.ShowError(err, true);
                                    if (updataProcessBar != null)
                                    {
                                        updataProcessBar(0);
                                    }
                                    break;
                                }
                                if (updataProcessBar != null)
                                {
                                    updataProcessBar(index);
                                }
                                index++;
                                // addr rises by 16 per packet whatever PackageLen is, so packet n
                                // carries ADR 16 * n, for example 32 for the third.
                                addr += 16;
                            }

                            //第五步执行程序
                            if (index == allWriteFlashBytes.Count)
                            {
                                // Execute: 'W','F','G' with no data. An empty image also reaches
                                // here, since a zero-packet loop leaves index equal to the count.
                                IsSucess = false;
                                BootDataFrame ef = ExecuteComm();
                                if (sendBootDataFrame != null)
                                {
                                    sendBootDataFrame(ef);
                                }
                                if (IsSucess)
                                {
                                    if (updataProcessBar != null)
                                    {
                                        // The bar is filled to the full count only after the
                                        // execute reply.
                                        updataProcessBar(index);
                                    }
                                    UIMessageBox.Show(Language.DownLoadSucess, true);
                                }
                                else
                                {
                                    UIMessageBox.Show(Language.DownLoadFail, true);
                                }
                            }
                        }
                        else
                        {
                            UIMessageBox.ShowError(Language.FalshEnableFail, true);
                            LogUtil.Error(Language.FalshEnableFail);
                        }
                    }
                    else
                    {
                        UIMessageBox.ShowError(Language.GetPackageCntFail, true);
                        LogUtil.Error(Language.GetPackageCntFail);
                    }
                }
                else
                {
                    UIMessageBox.ShowError(Language.DownLoadFail, true);
                    LogUtil.Error(Language.DownLoadFail);
                }
            }));
            thread.Start();
            thread.IsBackground = true;
        }

        /// <summary>
        /// 关闭下载线程
        /// </summary>
        public void stopDownloadProgram()
        {
            // Any exception from checking or aborting the thread is caught and only logged.
            try
            {
                // Only a download thread that is still running is stopped.
                if (thread != null && (thread.IsAlive ||
                    thread.ThreadState == System.Threading.ThreadState.Running))
                {
                    // The flag and the bar are cleared before Abort, so the stop shows even if
                    // aborting throws.
                    IsSucess = false;
                    if (updataProcessBar != null)
                    {
                        updataProcessBar(0);
                    }
                    thread.Abort();
                }
            }
            catch (Exception)
            {
                LogUtil.Error(Language.CloseDownloadThread);
            }
        }

        /// <summary>
        /// 批量写文件
        /// </summary>
        /// <param name="data"></param>
        private List<byte[]> getRealWriteFlashBytes(byte[] data, ref int packCount)
        {
            // packCount is the ceiling of data.Length / PackageLen: 1300 bytes give two full
            // packets plus one of 276, so 3; 1024 bytes give exactly 2; empty data gives 0 and an
            // empty list.
            int remainder = data.Length % PackageLen;
            if (remainder != 0)
            {
                packCount = (data.Length / PackageLen) + 1;
            }
            else
            {
                packCount = (data.Length / PackageLen);
            }
            List<byte[]> returnList = new List<byte[]>(packCount);
            List<byte> dataList = data.ToList();
            int index = 0;
            for (int i = 0; i < packCount; i++)
            {
                if (i == packCount - 1)
                {
                    // Every packet, the last included, is a fresh PackageLen array, so the last
                    // one is zero-padded: for 1300 bytes it holds 276 image bytes and then 236
                    // zeros.
                    byte[] tmp = new byte[PackageLen];
                    // When the length is an exact multiple, data.Length - index equals PackageLen
                    // and the last packet is full.
                    dataList.CopyTo(index, tmp, 0, data.Length - index);
                    returnList.Add(tmp);
                }
                else
                {
                    byte[] t = new byte[PackageLen];
                    dataList.CopyTo(index, t, 0, PackageLen);
                    returnList.Add(t);
                    index += PackageLen;
                }
            }
            return returnList;
        }

        /// <summary>
        /// 请求数据长度指令
        /// </summary>
        /// <returns></returns>
        private BootDataFrame ReqFlashDataLength()
        {
            BootDataFrame bootDataFrame = new BootDataFrame(command.CID1_Read, //CID1-READ
                                                            command.CID2_Flash, //CID2-Flash
                                                            command.CID3_L, //CID3-LEN
                    new byte[] { });
            return bootDataFrame;
        }

        /// <summary>
        /// 请求写Flash使能指令
        /// </summary>
        /// <returns></returns>
        private BootDataFrame ReqWriteFlashEnable()
        {
            BootDataFrame bootDataFrame = new BootDataFrame(command.CID1_Write, //CID1-WRITE
                                                            command.CID2_Flash, //CID2-Flash
                                                            command.CID2_Eprom,
                    new byte[] { });
            return bootDataFrame;
        }

        /// <summary>
        /// 请求写Flash指令
        /// </summary>
        /// <param name="addr">32位字偏移</param>
        /// <param name="sendMsg">长度大小受应用程序flash擦除信息限制,最大支持2K字节数据量</param>
        /// <returns></returns>
        private BootDataFrame ReqWriteFlash(int addr, byte[] sendMsg)
        {
            BootDataFrame bootDataFrame = new BootDataFrame(command.CID1_Write, //CID1-WERITE
                                                               command.CID2_Flash, //CID2-Flash
                                                               command.CID3_D, //CID3-DATA
                    sendMsg);
            // LEN and ADR are set here because the constructor leaves them 0. An addr past 32767
            // wraps to a negative Int16, whose two low bytes are still what goes on the wire.
            bootDataFrame.LEN = (Int16)sendMsg.Length;
            bootDataFrame.ADR = (Int16)addr;
            return bootDataFrame;

        }

        /// <summary>
        /// 请求执行用户程序指令
        /// </summary>
        /// <returns></returns>
        private BootDataFrame ExecuteComm()
        {
            BootDataFrame bootDataFrame = new BootDataFrame(command.CID1_Write, //CID1-WRITE
                                                                     command.CID2_Flash, //CID2-Flash
                                                                     command.CID3_G,
                    new byte[] { });
            return bootDataFrame;

        }

        /// <summary>
        /// 复位
        /// </summary>
        /// <returns></returns>
        private AppDataFrame ResetFrame()
        {
            // The three one-byte parameters yield INFO 01 06 00 and LENGTH 6.
            ParaInfo infoAddress = new ParaInfo();
            infoAddress.ByteNum = 1;
            infoAddress.Value = 1;

            ParaInfo infoData = new ParaInfo();
            infoData.ByteNum = 1;
            infoData.Value = 6;

            ParaInfo infoCNT = new ParaInfo();
            infoCNT.ByteNum = 1;
            infoCNT.Value = 0;
            // With VER 0x26 and CID2 0x45, the rendered text begins 26, the ADR byte, 46, 45, then
            // the length word A006.
            AppDataFrame resetDataFrame = new AppDataFrame(0x26,
                                                                0x45,
                infoAddress, //info[3] AddrL
                infoData,   //info[4] DataL
                infoCNT);
            // Without a config ADR keeps its default 0; the cast cuts a packIndex above 255 to its
            // low byte.
            if (config != null)
                resetDataFrame.ADR = (Byte)config.packIndex;
            return resetDataFrame;
        }
    }
}
