/*
 * Drives the device's mobilesync service over one native connection. StartMobileSyncService
 * connects, opens a session, starts the service, stores the connection in socket_fd and sets
 * MobileSyncStatus; it needs the IPhone and device handle stored by InitSyncService. The
 * Start*SessionWithDomain methods and EndSessionWidthDomain then exchange plist arrays through
 * SendMessageGetReply, which frames each message as a four-byte length prefix plus UTF-8 XML and
 * reads replies with the same framing. StopMobileSyncService closes the connection under readlock,
 * the same lock every receive takes, so a read and a teardown never overlap.
 */
using System;
using System.Collections.Generic;
using Utilities.Plist;
using Core.MobileBackup.Utilities;
using ToolsHelper.SysLog;

namespace IPhoneConnector
{
    public class MobileSyncService
    {
        //dhlde means current device
        //service is the service of MobileSync
        private IntPtr deviceHanlde = IntPtr.Zero;
        /// <summary>
        /// Service handle filled by AMDeviceStartService on the pre-13 start path only; the secure
        /// path writes socket_fd directly.
        /// </summary>
        private IntPtr _service = IntPtr.Zero;
        /// <summary>
        /// Connection value used by every send and receive; 0 means no connection, and
        /// StopMobileSyncService resets it to 0 after a successful invalidate and release.
        /// </summary>
        protected long socket_fd = 0;

        private object sendReques = new object();
        private object readReply = new object();
        /// <summary>
        /// Shared by ReceiveMessage and StopMobileSyncService so the connection is not invalidated
        /// while a receive on it is in progress.
        /// </summary>
        private object readlock = new object();

        /// <summary>
        /// Becomes true only when StartMobileSyncService ends with a zero result and a positive
        /// socket_fd; ReceiveMessage returns 0 while it is false, and StopMobileSyncService does
        /// nothing but return false.
        /// </summary>
        private bool _mobileSyncStatus;

        public bool MobileSyncStatus
        {
            get { return _mobileSyncStatus; }
            set { _mobileSyncStatus = value; }
        }
        /// <summary>
        /// Set by StartQuerySessionWithDomain to the last XML it sent, the acknowledge message.
        /// </summary>
        public string SendMsg { get; set; }

        private IPhone _iphone;

        /// <summary>
        /// 初始化MobileSync服务
        /// </summary>
        /// <param name="iphone"></param>
        public void InitSyncService(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                // Subscribing here lets OnDisconnected log a device loss; the handle is copied
                // once and later used directly in the native start, stop and disconnect calls.
                _iphone.Disconnected += OnDisconnected;
                deviceHanlde = iphone.DeviceHandle;
            }
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            if (sender is IPhone) {
                // Only the reference and a log entry change; MobileSyncStatus and socket_fd stay
                // as they were, and ReceiveMessage checks IsConnected itself before each read.
                _iphone = sender as IPhone;
                LogMessager.WriteInfo("iPhone disconnect, mobile sync service code.");
            }
        }

        /// <summary>
        /// 启动MobileSync服务
        /// </summary>
        public void StartMobileSyncService() {

            if (_iphone == null)
            {
                return;
            }

            // Each failure branch undoes what had been opened so far and clears MobileSyncStatus,
            // so a failed start leaves the service marked as not running.
            int result = _iphone.AMDeviceConnectOrCheck();
            if (result != 0)
            {
                //device disconnect will cause device handle error
                AppleMobileDeviceAPI.AMDeviceDisconnect(deviceHanlde);
                LogMessager.WriteInfo("AMDeviceConnect device connect failed.");
                this.MobileSyncStatus = false;
                return;
            }

            result = _iphone.AMDeviceStartSession();
            if (result != 0) {
                AppleMobileDeviceAPI.AMDeviceStopSession(deviceHanlde);
                AppleMobileDeviceAPI.AMDeviceDisconnect(deviceHanlde);
                LogMessager.WriteInfo("AMDeviceStartSession device start session failed.");
                this.MobileSyncStatus = false;
                return;
            }

            // Only the major numbers are compared: a 12.4 device takes the AMDeviceStartService
            // path followed by AMDServiceConnectionCreate, while 13.0 or later uses
            // AMDeviceSecureStartService, which writes socket_fd itself.
            if (_iphone.Device_VERSION.Major < new Version("13.0.0").Major)
            {
                result = AppleMobileDeviceAPI.AMDeviceStartService(deviceHanlde, "com.apple.mobilesync", ref _service, IntPtr.Zero);
                if (result == 0)
                {
                    // Runs only when the service started; otherwise socket_fd keeps its previous
                    // value and the result check below marks the start as failed.
                    socket_fd =  AppleMobileDeviceAPI.AMDServiceConnectionCreate(_service, IntPtr.Zero, IntPtr.Zero);
                }
            }
            else
            {
                result = AppleMobileDeviceAPI.AMDeviceSecureStartService(deviceHanlde, "com.apple.mobilesync", IntPtr.Zero, ref socket_fd);
            }


            if (result == 0)
            {
                // A zero result alone is not enough; a connection value of 0 or less also leaves
                // the service marked as stopped.
                if (socket_fd > 0)
                {
                    this.MobileSyncStatus = true;
                }
                else {
                    this.MobileSyncStatus = false;
                }
            }
            else
            {
                this.MobileSyncStatus = false;
            }
        }
        /// <summary>
        /// 停止MobileSync服务
        /// </summary>   
        public bool StopMobileSyncService()
        {
            // When the service is not marked as running, nothing is released and false is
            // returned.
            if (this.MobileSyncStatus)
            {
                lock (readlock)
                {
                    int status = 0;

                    try
                    {
                        // When the device is already gone, no native calls are made, status stays
                        // 0 and the method returns true.
                        if (_iphone != null && _iphone.IsConnected)
                        {
                            if (socket_fd > 0)
                            {
                                status = AppleMobileDeviceAPI.AMDServiceConnectionInvalidate((IntPtr)socket_fd);
                                // The release and the reset of socket_fd happen only after a
                                // successful invalidate, but the session is stopped and the device
                                // disconnected either way.
                                if (status == 0)
                                {
                                    AppleMobileDeviceAPI.CFRelease(socket_fd);
                                    socket_fd = 0;
                                }
                            }
                            AppleMobileDeviceAPI.AMDeviceStopSession(deviceHanlde);
                            AppleMobileDeviceAPI.AMDeviceDisconnect(deviceHanlde);
                        }
                        // The flag is cleared even when the invalidate failed, so a later start is
                        // not blocked; the return value reports the invalidate status.
                        this.MobileSyncStatus = false;
                    }
                    catch (Exception)
                    {
                         
                    }
                    if (status == 0)
                    {
                        return  true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                this.MobileSyncStatus = false;
                return false;
            }
        }

        /// <summary>
        /// Returns null when the send fails or no reply is wanted, so callers that pass false
        /// always get null.
        /// </summary>
        public byte[] SendReciveMessage(String message, bool waitingReply)
        {
            byte[] replyByte = null;
            if (SendXMLReques(message))
            {
                if (waitingReply)
                {
                    replyByte = ReadXMLReply();
                }
            }
            return replyByte;
        }
        #region Public Method

        /// <summary>
        /// Sends four messages in fixed order: version exchange, sync with the domain, get all
        /// records, acknowledge. It returns null as soon as any of the first three replies is null
        /// or unparseable, and otherwise returns the reply to the acknowledge. The literal "---" is
        /// passed where the other session methods pass the caller's anchor.
        /// </summary>
        public List<object> StartQuerySessionWithDomain(string domainName)
        {
            string candidate = "";
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessageVersionExchange",
                "DLVersionsOk",
                100
            });
            List<object> list = SendMessageGetReply(candidate, true);
            if (list == null)
            {
                return null;
            }
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageSyncDataClassWithDevice",
                domainName,
                "---",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                106,
                "___EmptyParameterString___"
            });

            list = SendMessageGetReply(candidate, true);
            if (list == null)
            {
                return null;
            }

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetAllRecordsFromDevice",
                domainName
            });
            list = SendMessageGetReply(candidate, true);
            if (list == null)
            {
                return null;
            }
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageAcknowledgeChangesFromDevice",
                domainName
            });
            list = SendMessageGetReply(candidate, true);
            this.SendMsg = candidate;
            return list;
        }
        /// <summary>
        /// 查询初始化会话过程
        /// </summary>
        /// <param name="domainName">具体设备哪个数据</param>
        /// <param name="anchor">锚记</param>
        public List<object> StartInsertSessionWithDomain(string domainName, string anchor)
        {
             List<object> replyObject = null;
            string candidate = "";
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessageVersionExchange",
                "DLVersionsOk",
                100
            });
            replyObject = SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageSyncDataClassWithDevice",
                domainName,
                anchor,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                106,
                "___EmptyParameterString___" //Anything
            });

            replyObject = SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetChangesFromDevice",
                domainName
            });

            replyObject = SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageAcknowledgeChangesFromDevice",
                domainName
            });

            replyObject = SendMessageGetReply(candidate, true);

            // check List
            bool endFlag = false;
            // Each pass resends the acknowledge message; endFlag takes the value of the last bool
            // in the reply, so a reply ending in true, or one with no bool at all, keeps the loop
            // going, and a null reply makes the method return null.
            do
            {
                replyObject = SendMessageGetReply(candidate, true);
                if (replyObject != null)
                {
                    foreach (object i in replyObject)
                    {
                        if (i is bool)
                        {
                            bool result = (bool)i;
                            if (!result)//no
                            {
                                endFlag = true;
                            }
                            else
                            {
                                endFlag = false;
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }
            } while (!endFlag);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessagePing",
                "Preparing to get changes for device"
            });

            replyObject = SendMessageGetReply(candidate, true);

            // For "com.apple.Contacts" the ping reply is returned; every other domain gets one
            // more get-changes request, and that reply is returned.
            if (domainName != "com.apple.Contacts")
            {
                candidate = PListReadWrite.writeXml(new List<object>
                {
                "SDMessageGetChangesFromDevice",
                domainName
                });

                replyObject = SendMessageGetReply(candidate, true);
            }
            
            return replyObject;

        }
        /// <summary>
        /// 修改数据初始化会话过程
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="anchor"></param>
        public void StartModifySessionWithDomain(string domainName, string anchor)
        {
            // DLMessageVersionExchange
            string candidate = "";
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessageVersionExchange",
                "DLVersionsOk",
                100
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageSyncDataClassWithDevice",
                domainName,
                anchor,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                106,
                "___EmptyParameterString___" //Anything
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageAcknowledgeChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessagePing",
                "Preparing to get changes for device"
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);
        }

        /// <summary>
        /// 删除数据初始化会话过程
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="anchor"></param>
        public void StartDeleteSessionWithDomain(string domainName, string anchor)
        {
            // DLMessageVersionExchange
            string candidate = "";
            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessageVersionExchange",
                "DLVersionsOk",
                100
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageSyncDataClassWithDevice",
                domainName,
                anchor,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                106,
                "___EmptyParameterString___" //Anything
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageAcknowledgeChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessagePing",
                "Preparing to get changes for device"
            });

            SendMessageGetReply(candidate, true);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageGetChangesFromDevice",
                domainName
            });

            SendMessageGetReply(candidate, true);
        }

        /// <summary>
        /// 同步数据结束会话过程
        /// </summary>
        /// <param name="domainName"></param>
        public void EndSessionWidthDomain(string domainName)
        {
            string candidate = "";

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageFinishSessionOnDevice",
                domainName
            });

            SendMessageGetReply(candidate, false);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "SDMessageDeviceFinishedSession",
                domainName
            });

            SendMessageGetReply(candidate, false);

            candidate = PListReadWrite.writeXml(new List<object>
            {
                "DLMessageDisconnect",
                "So long and thanks for all the fish"
            });

            SendMessageGetReply(candidate, false);
        }
         #endregion



        /// <summary>
        /// Converts the raw reply into a list: a null or empty byte array gives null, and a plist
        /// whose root is not a List&lt;object&gt; throws in the cast, which is logged and turned
        /// into null.
        /// </summary>
        private List<object> SendMessageGetReply(string SendMsg, bool waitingReply)
        {
            List<object> replyMessage = null;
            byte[] replyByte = null;
            replyByte = SendReciveMessage(SendMsg, waitingReply);
            if (replyByte != null && replyByte.Length > 0)
            {
                try
                {
                    replyMessage = (List<object>)PListReadWrite.readPlist(replyByte);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("SendMessageGetReply readPlist Exception:" + ex.Message);
                    replyMessage = null;
                }
            }
            return replyMessage;
        }

        /// <summary>
        /// Returns the last element that is a Dictionary&lt;string, object&gt;, or null when the
        /// list is null or holds none.
        /// </summary>
        private Dictionary<string, object> GetDictionaryFromReply(List<object> replyMessage)
        {
            Dictionary<string, object> dictionary = null;
            if (replyMessage != null)
            {
                foreach (object o in replyMessage)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(o.GetType()))
                    {
                        dictionary = (Dictionary<string, object>)o;
                    }
                }
            }
            return dictionary;
        }


        #region SocketMethod

        /// <summary>
        /// Frames one message as a four-byte length followed by the UTF-8 bytes; the length counts
        /// bytes, not characters, so non-ASCII text gives a larger prefix than message.Length.
        /// </summary>
        protected bool SendXMLReques(String message)
        {
            bool isOk = false;
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            byte[] temp = System.Text.Encoding.UTF8.GetBytes(message);
            int length = temp.Length;
            Byte[] abc = BitConverter.GetBytes(length);
            // The prefix bytes go through BigEndianBitConverter.ReverseBytes; ReadXMLReply
            // reverses incoming prefixes with ReByte before decoding, so both directions use the
            // same byte order.
            abc = BigEndianBitConverter.ReverseBytes(abc, 0, 4);

            // The send needs socket_fd to be at least 10, while ReceiveMessage only needs it above
            // 0.
            if (socket_fd < 10)
            {
                return false;
            }

            long sendRet = AppleMobileDeviceAPI.AMDServiceConnectionSend(socket_fd, abc, 4);

            // The payload is sent only after all four prefix bytes went out, and success needs the
            // full payload length back.
            if (sendRet == 4)
            {
                long sendRet1 = AppleMobileDeviceAPI.AMDServiceConnectionSend(socket_fd, temp, temp.Length);
                if (sendRet1 == length)
                {
                    isOk = true;
                }
                else
                {
                    isOk = false;
                }

            }
            else
            {
                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// Reads a four-byte length, reverses it and decodes it, then reads that many bytes. A
        /// result of null means the prefix read did not return exactly 4, for example because
        /// ReceiveMessage returned 0 after the device disconnected.
        /// </summary>
        protected Byte[] ReadXMLReply()
        {
            Byte[] Temptarr = null;
            byte[] buffer = new byte[4];
            long Return_1 = ReceiveMessage(socket_fd, buffer, 4);
            if (Return_1 != 4)
            {
                return Temptarr;
            }

            // Example on a little-endian host: bytes 00 00 01 2C are reversed to 2C 01 00 00,
            // which BitConverter.ToInt32 reads as 300.
            long length = BitConverter.ToInt32(ReByte(buffer), 0);
            long length_of_read_Message = 0;
            if (length > 0)
            {
                byte[] temparr = new byte[length];
                length_of_read_Message = ReceiveMessage(socket_fd, temparr, length);

                // A full read, or a read that returned 0, returns the buffer as allocated; any
                // other count enters the loop below, which gathers partial reads.
                if (length_of_read_Message == length || length_of_read_Message == 0)
                {
                    Temptarr = temparr;
                }
                else
                {
                    LogMessager.WriteInfo("------------ReadXMLReply While------------");
                    List<byte> arr = new List<byte>();

                    uint count = 0;
                    // Each pass appends the bytes received so far, subtracts them from the
                    // remaining length and reads the rest into a new buffer. Example: for 1000
                    // bytes, a first read of 600 leaves 400; when a second read returns 400, that
                    // equals the remaining length, so the loop appends it and stops with 1000
                    // bytes. A zero read stops early and keeps what was gathered.
                    while (true)
                    {
                        for (long i = 0; i < length_of_read_Message; i++)
                        {
                            if (i >= temparr.Length)
                            {
                                break;
                            }
                            arr.Add(temparr[i]);
                        }
                        temparr = null;

                        // Compares against the remaining length, which is updated on each pass,
                        // not against the original total; a negative count copies nothing and ends
                        // the loop.
                        if (length_of_read_Message == length || length_of_read_Message < 0)
                        {
                            break;
                        }

                        length = length - length_of_read_Message;
                        if (length <= 0)
                        {
                            break;
                        }

                        temparr = new byte[length];
                        length_of_read_Message = ReceiveMessage(socket_fd, temparr, length);
                        if (length_of_read_Message == 0 && length_of_read_Message < length)
                        {
                            LogMessager.WriteInfo("------------ReadXMLReply Break------------");
                            break;
                        }
                        count++;
                    }
                    Temptarr = arr.ToArray();
                    arr.Clear();
                }
            }
            return Temptarr;
        }

        /// <summary>
        /// Returns 0 without reading when the IPhone is missing or disconnected, the service is not
        /// marked as running, or socket_fd is not positive; callers treat 0 as nothing read.
        /// </summary>
        private long ReceiveMessage(long socket_id, byte[] bytes, long length)
        {
            long rep = 0;

            if (this._iphone == null) {
                return 0;
            }

            if (!this._iphone.IsConnected) {
                return 0;
            }

            // Taking readlock here blocks StopMobileSyncService from invalidating the connection
            // until this receive returns.
            lock (readlock)
            {
                if (this.MobileSyncStatus)
                {
                    if (socket_fd > 0)
                    {

                        rep = AppleMobileDeviceAPI.AMDServiceConnectionReceive(socket_fd, bytes, length);
                    }
                }
            }
            return rep;
        }

        #endregion

        #region 转换方式
        /// <summary>
        /// Returns a new array in reverse order, for example 00 00 01 2C becomes 2C 01 00 00; an
        /// empty input gives an empty array.
        /// </summary>
        private byte[] ReByte(byte[] SourceByte)
        {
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
        #endregion
    }
}
