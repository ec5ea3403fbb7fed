/*
 * Sends a request to a device service connection as a length-prefixed binary property list and
 * reads the length-prefixed reply. It also offers a byte-reversal helper used for those 4-byte
 * prefixes. SendMsgWaitReceiveData serializes the object, sends a 4-byte length and then the body,
 * reads a 4-byte reply length, and then reads the reply body, fetching more chunks if the first
 * read comes back short. A single static lock runs one exchange at a time. GetXmlFileData only
 * forwards to AppleMobileDeviceAPI.
 */
using System;
using System.Collections.Generic;
using Utilities.Plist;
using ToolsHelper.SysLog;

namespace IPhoneConnector
{
    public static class UtilityTool
    {
        /// <summary>
        /// Shared by every call whatever the socket, so exchanges from different threads cannot
        /// interleave their sends and receives.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// 获取XML文件内容
        /// </summary>
        /// <param name="path"></param>
        public static byte[] GetXmlFileData(string path)
        {
            return AppleMobileDeviceAPI.GetXmlFileData(path);
        }

        /// <summary>
        /// 发送指令并返回数据
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] SendMsgWaitReceiveData(long socket, object data)
        {
            if (data == null)
            {
                return null;
            }
            byte[] result = null;

            lock (lockObj)
            {
                long fd = socket;

                byte[] StrXML = PListReadWrite.writeBinary((object)data);
                int length = StrXML.Length;
                // The prefix is BitConverter's bytes reversed; for a 300-byte body on a
                // little-endian host, 2C 01 00 00 becomes 00 00 01 2C.
                byte[] szHeader = ReByte(BitConverter.GetBytes(length));

                //send
                if (AppleMobileDeviceAPI.AMDServiceConnectionSend(fd, szHeader, 4) != 4)
                {
                    // A short header or body send gives up with null rather than leaving the peer
                    // waiting on a partial message.
                    return null;
                }
                if (AppleMobileDeviceAPI.AMDServiceConnectionSend(fd, StrXML, length) != length)
                {
                    return null;
                }

                //recive
                byte[] buffer = new byte[4];
                length = AppleMobileDeviceAPI.AMDServiceConnectionReceive(fd, buffer, 4);
                if (length != 4)
                {
                    return null;
                }
                // The reply prefix is reversed back the same way; a zero or negative length means
                // no body, so null is returned.
                int assertLength = BitConverter.ToInt32(ReByte(buffer), 0);
                if (assertLength <= 0)
                {
                    return null;
                }
                int returnLength = 0;
                try
                {
                    result = new byte[assertLength];
                    // A single receive may return fewer bytes than requested, which the reassembly
                    // below handles.
                    returnLength = AppleMobileDeviceAPI.AMDServiceConnectionReceive(fd, result, assertLength);
                }
                catch
                {
                    result = null;
                }
                if (result == null || result.Length == 0 || returnLength <= 0)
                {
                    return null;
                }

                //fd内部数据操作
                if (returnLength != assertLength)
                {
                    List<byte> arr = new List<byte>();

                    int isHavenRecieveLen = returnLength;

                    // Each pass appends what arrived, then requests only the remainder. For
                    // example, with 1000 expected and 600 received first, one read of 400 brings
                    // isHavenRecieveLen to 1000; that chunk is appended on the next pass, and then
                    // the loop stops.
                    while (true)
                    {
                        if (assertLength > returnLength)
                        {
                            for (long i = 0; i < returnLength; i++)
                            {
                                arr.Add(result[i]);
                            }
                        }
                        else
                        {
                            for (long i = 0; i < assertLength; i++)
                            {
                                arr.Add(result[i]);
                            }
                        }

                        if (isHavenRecieveLen >= assertLength)
                        {
                            break;
                        }
                        
                        length = assertLength - isHavenRecieveLen;
                        result = null;
                        result = new byte[length];

                        returnLength = AppleMobileDeviceAPI.AMDServiceConnectionReceive(fd, result, result.Length);
                        if (returnLength <= 0)
                        {
                            // A failed or empty read ends the loop, and the bytes gathered so far
                            // are returned, possibly fewer than assertLength.
                            break;
                        }

                        isHavenRecieveLen += returnLength;
                    }
                    result = arr.ToArray();
                    arr.Clear();
                    arr = null;
                }
            }

            return result;
        }

        /// <summary>
        /// 字节数组逆排序
        /// </summary>
        /// <param name="SourceByte"></param>
        /// <returns></returns>
        public static byte[] ReByte(byte[] SourceByte)
        {
            // Builds a new array in reverse order and leaves the source untouched; an empty input
            // gives an empty array.
            byte[] aimByte = new byte[SourceByte.Length];

            if (SourceByte != null && SourceByte.Length > 0)
            {
                int j = SourceByte.Length - 1;

                for (int i = 0; i < SourceByte.Length; i++)
                {
                    aimByte[i] = SourceByte[j];
                    j--;
                }
            }
            return aimByte;
        }
    }
}
