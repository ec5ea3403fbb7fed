/*
 * Opens a house_arrest service on a connected iOS device to reach one app's shared documents, then
 * exposes that container as an AFC connection stored on the IPhone object. Init must run first to
 * supply the device. Either Open method then connects, starts a session, starts the service, sends
 * a VendDocuments request with the app identifier and, on a Complete status, opens AFC over that
 * connection. Requests and replies pass through SendXMLReques and ReadXMLReply as a 4-byte
 * big-endian length followed by an XML plist. The singleton keeps the service and connection
 * handles in fields until CloseHouseArrestService releases them and resets both to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarviVo.Parsers.Application
{
    public class AppDocumentTools
    {
        #region 字段

        /// <summary>
        /// Guards the first creation of the shared instance in Instance.
        /// </summary>
        private static readonly object syncLock = new object();
        private static AppDocumentTools _instance = null;

        /// <summary>
        /// Device wrapper set by Init. Every Open, Close and AFC step goes through it, so Init must
        /// be called before either Open method.
        /// </summary>
        private IPhoneConnector.IPhone _iphone;
        /// <summary>
        /// Native device handle copied from the IPhone in Init. Close treats a non-zero value as
        /// the sign that a session and device connection should be torn down.
        /// </summary>
        private nint deviceHanlde = IntPtr.Zero;
      
        #endregion

        /// <summary>
        /// Private so that instances come only from Instance.
        /// </summary>
        private AppDocumentTools()
        {

        }
        /// <summary>
        /// Service connection handle held as a number, where zero means no connection. It is used
        /// for every send and receive, and Close resets it to zero.
        /// </summary>
        private long _socket_fd = 0;
        /// <summary>
        /// Service handle from AMDeviceStartService. While it is non-zero, OpenHouseArrestService
        /// skips connecting and reuses the existing connection. Close resets it to zero.
        /// </summary>
        private nint _service = IntPtr.Zero;


        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists. The inner test stops two threads that both passed the outer one from creating
        /// two instances.
        /// </summary>
        public static AppDocumentTools Instance()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new AppDocumentTools();
                    }
                }
            }

            return _instance;
        }

        public void Init(IPhoneConnector.IPhone iphone)
        {
            this._iphone = iphone;
            deviceHanlde = iphone.DeviceHandle;
        }

        /// <summary>
        /// Returns true only when the device answers VendDocuments with Status Complete and AFC
        /// then opens over the service handle. Once the request has been attempted, any failure of
        /// the request or reply calls CloseHouseArrestService so the handles are reset.
        /// </summary>
        public bool OpenHouseArrestService(string appKey)
        {
            bool rel = false;
            // Connection setup runs only when no service is open yet. A repeat call reuses the
            // existing _service and _socket_fd and just sends a fresh request.
            if (_service == IntPtr.Zero)
            {
                if (_iphone.AMDeviceConnectOrCheck() != 0)
                {
                    _iphone.DeviceDisconnect();
                    return rel;
                }

                if (_iphone.AMDeviceStartSession() != 0)
                {
                    _iphone.DeviceStopSession();
                    _iphone.DeviceDisconnect();
                    return rel;
                }
                if (IPhoneConnector.AppleMobileDeviceAPI.AMDeviceStartService(deviceHanlde, "com.apple.mobile.house_arrest", ref _service, IntPtr.Zero) != 0)
                    return rel;

                // Wraps the service in the connection used by SendXMLReques and ReadXMLReply. A
                // value of zero or below is treated as failure.
                _socket_fd = IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionCreate(_service, IntPtr.Zero, IntPtr.Zero);
                if (_socket_fd <= 0)
                {
                    return rel;
                }
            }

            // The request is a plist dictionary naming the VendDocuments command and the
            // identifier of the app whose documents are wanted.
            string xmlStr = Utilities.Plist.PListReadWrite.writeXml(new Dictionary<string, string>()
                {   
                    {"Command", "VendDocuments"},   
                    {"Identifier", appKey} 
                }
                );
            if (SendXMLReques(xmlStr))
            {
                object objDic = null;
                byte[] rlt_bytes = ReadXMLReply();
                if (rlt_bytes != null)
                {
                    try
                    {
                        objDic = Utilities.Plist.PListReadWrite.readPlist(rlt_bytes);
                        if (objDic is Dictionary<string, object>)
                        {
                            string statusStr = "";
                            Dictionary<string, object> tmpDic = objDic as Dictionary<string, object>;
                            if (tmpDic.ContainsKey("Status"))
                            {
                                statusStr = (tmpDic["Status"] != null) ? tmpDic["Status"].ToString() : "";
                            }

                            // A missing Status, a null one or any value other than Complete leaves
                            // rel false.
                            if (statusStr == "Complete")
                            {
                                rel = true;
                            }
                            else if (statusStr == "Error")
                            {
                                rel = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        rel = false;
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Analyse house arrest result exception:" + ex.Message);
                    }
                }
            }
            else
            {
                rel = false;
            }

            // A failed request tears down the connection, the AFC handle and the session, so the
            // next call starts from scratch.
            if (!rel)
            {
                CloseHouseArrestService();
            }
            else
            {
                long rlt = 0;
                try
                {
                    if (_iphone != null)
                    {
                        nint tmp_handle_afc = IntPtr.Zero;
                        // Opens AFC over the service handle and stores the resulting handle on the
                        // IPhone, where CloseHouseArrestService later finds it and closes it.
                        rlt = IPhoneConnector.AppleMobileDeviceAPI.AFCConnectionOpen(_service, 0, ref tmp_handle_afc);
                        _iphone.AppAFCHandle = tmp_handle_afc;
                    }
                }
                catch (Exception close_ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Read App Share Document AFC Close Exception, StackTrace:{0}\r\nMessage:{1}", close_ex.StackTrace, close_ex.Message));
                }

                // A zero rlt means AFCConnectionOpen succeeded. IsAppAFCHandle then flags that an
                // app AFC handle is set on the IPhone.
                if (rlt == 0)
                {
                    rel = true;
                    _iphone.IsAppAFCHandle = true;
                }
                else
                {
                    rel = false;
                }
            }
            return rel;
        }



        /// <summary>
        /// Unlike OpenHouseArrestService, this path always connects and starts a session.
        /// AMDeviceSecureStartService writes the connection straight into _socket_fd, and _service
        /// stays zero. Request and reply handling is the same, but AFC is opened over the socket
        /// handle and then given the connection's secure IO context.
        /// </summary>
        public bool OpeniOS13HouseArrestService(string appKey)
        {
            bool rel = false;

            if (_iphone.AMDeviceConnectOrCheck() != 0)
            {
                _iphone.DeviceDisconnect();
                return rel;
            }

            if (_iphone.AMDeviceStartSession() != 0)
            {
                _iphone.DeviceStopSession();
                _iphone.DeviceDisconnect();
                return rel;
            }

            var ret = IPhoneConnector.AppleMobileDeviceAPI.AMDeviceSecureStartService(deviceHanlde, "com.apple.mobile.house_arrest", IntPtr.Zero, ref _socket_fd);
            if (ret != 0)
            {
                _iphone.DeviceStopSession();
                _iphone.DeviceDisconnect();
                return rel;
            }

            // The secure IO context is passed later to AFCConnectionSetSecureContext. A negative
            // result ends the session and returns false here.
            long io_context = IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionGetSecureIOContext(_socket_fd);
            if (io_context < 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("AMDServiceConnectionGetSecureIOContext Ref:" + io_context);
                _iphone.DeviceStopSession();
                _iphone.DeviceDisconnect();
                return false;
            }

            string xmlStr = Utilities.Plist.PListReadWrite.writeXml(new Dictionary<string, string>()
                {   
                    {"Command", "VendDocuments"},   
                    {"Identifier", appKey} 
                }
                );
            if (SendXMLReques(xmlStr))
            {
                object objDic = null;
                byte[] rlt_bytes = ReadXMLReply();
                if (rlt_bytes != null)
                {
                    try
                    {
                        objDic = Utilities.Plist.PListReadWrite.readPlist(rlt_bytes);
                        if (objDic is Dictionary<string, object>)
                        {
                            string statusStr = "";
                            Dictionary<string, object> tmpDic = objDic as Dictionary<string, object>;
                            if (tmpDic.ContainsKey("Status"))
                            {
                                statusStr = (tmpDic["Status"] != null) ? tmpDic["Status"].ToString() : "";
                            }

                            if (statusStr == "Complete")
                            {
                                rel = true;
                            }
                            else if (statusStr == "Error")
                            {
                                rel = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        rel = false;
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Analyse house arrest result exception:" + ex.Message);
                    }
                }
            }
            else
            {
                rel = false;
            }

            if (!rel)
            {
                CloseHouseArrestService();
            }
            else
            {
                long rlt = 0;
                try
                {
                    if (_iphone != null)
                    {
                        nint tmp_handle_afc = IntPtr.Zero;
                        // AFC is opened over the service connection handle itself, converted to a
                        // pointer, because this path has no separate _service.
                        rlt = IPhoneConnector.AppleMobileDeviceAPI.AFCConnectionOpen(new IntPtr(_socket_fd), 0, ref tmp_handle_afc);
                        _iphone.AppAFCHandle = tmp_handle_afc;

                        // This overwrites rlt, so only the secure-context result decides success.
                        // A non-zero value closes everything and returns false.
                        rlt = IPhoneConnector.AppleMobileDeviceAPI.AFCConnectionSetSecureContext(tmp_handle_afc, io_context);
                        if (rlt != 0)
                        {
                            CloseHouseArrestService();

                            return false;
                        }


                    }
                }
                catch (Exception close_ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Read App Share Document AFC Close Exception, StackTrace:{0}\r\nMessage:{1}", close_ex.StackTrace, close_ex.Message));
                }



                if (rlt == 0)
                {
                    rel = true;
                    _iphone.IsAppAFCHandle = true;
                }
                else
                {
                    rel = false;
                }
            }
            return rel;
        }



        /// <summary>
        /// Releases resources in reverse order of opening: the service connection first, then the
        /// app AFC handle on the IPhone, then the session and device connection. Exceptions are
        /// only logged. The finally block zeroes _service and _socket_fd in every case, so
        /// OpenHouseArrestService will reconnect on its next call.
        /// </summary>
        public void CloseHouseArrestService()
        {
            try
            {
                if (_socket_fd > 0)
                {
                    // The connection object is released only when invalidation returns zero.
                    if (IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionInvalidate((IntPtr)_socket_fd) == 0)
                    {
                        if (_socket_fd > 0)
                        {
                            IPhoneConnector.AppleMobileDeviceAPI.CFRelease(_socket_fd);
                        }
                    }
                }
                if (_iphone != null)
                {
                    nint tmp_handle_afc = _iphone.AppAFCHandle;
                    if (tmp_handle_afc != IntPtr.Zero)
                    {
                        IPhoneConnector.AppleMobileDeviceAPI.AFCConnectionClose(tmp_handle_afc);
                        _iphone.AppAFCHandle = IntPtr.Zero;
                    }
                    _iphone.IsAppAFCHandle = false;
                }

                if (deviceHanlde != IntPtr.Zero)
                {
                    _iphone.DeviceStopSession();
                    _iphone.DeviceDisconnect();
                }


            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Close house arrest exception:" + ex.Message);
            }
            finally
            {
                _service = 0;
                _socket_fd = 0; 
            }
        }

        /// <summary>
        /// Writes one framed message: the 4-byte big-endian length of the UTF-8 bytes, then the
        /// bytes themselves. Returns true only when both sends report every byte written. A null or
        /// empty message sends nothing and returns false.
        /// </summary>
        protected bool SendXMLReques(string message)
        {
            bool rel = false;
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            byte[] xmlByte = Encoding.UTF8.GetBytes(message);
            int xmlLen = xmlByte.Length;

            // Example: for a 300-byte message, BitConverter on a little-endian host gives 2C 01 00
            // 00. After reversal it goes out as 00 00 01 2C.
            byte[] lenByte = BitConverter.GetBytes(xmlLen);
            lenByte = Core.MobileBackup.Utilities.BigEndianBitConverter.ReverseBytes(lenByte, 0, 4);

            if (IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionSend(_socket_fd, lenByte, 4) == 4)
            {
                if (IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionSend(_socket_fd, xmlByte, xmlByte.Length) == xmlLen)
                {
                    rel = true;
                }
                else
                {
                    rel = false;
                }
            }
            else
            {
                rel = false;
            }
            return rel;
        }

        /// <summary>
        /// Reads one framed reply: 4 length bytes, then that many payload bytes. Returns null when
        /// the length prefix can't be read in full, or when the decoded length is zero or negative.
        /// </summary>
        protected byte[] ReadXMLReply()
        {
            byte[] rlt = null;
            byte[] lenByte = new byte[4];

            if (IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionReceive(_socket_fd, lenByte, 4) != 4)
            {
                return rlt;
            }

            // ReByte reverses the big-endian prefix so BitConverter can read it. For example, 00
            // 00 01 2C becomes 2C 01 00 00, which reads as 300 on a little-endian host.
            byte[] tmpLen = ReByte(lenByte);
            int readLen = BitConverter.ToInt32(tmpLen, 0);
            int realLen = 0;

            if (readLen > 0)
            {
                byte[] xmlByte = new byte[readLen];
                realLen = IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionReceive(_socket_fd, xmlByte, readLen);
                // If the first receive returns the full length, or reports 0, the buffer is
                // returned directly.
                if (realLen == readLen || realLen == 0)
                {
                    rlt = xmlByte;
                }
                else
                {
                    // On a short read, the bytes that arrived are collected and the remainder is
                    // requested again, until the total is reached or a receive returns 0 or less.
                    // Example: with 1000 expected and 600 received, the next receive asks for 400;
                    // if it returns 400, the loop stops holding 1000 bytes.
                    List<byte> tmpByteList = new List<byte>();
                    while (true)
                    {
                        for (int i = 0; i < realLen; i++)
                        {
                            if (i >= xmlByte.Length)
                                break;
                            tmpByteList.Add(xmlByte[i]);
                        }

                        xmlByte = null;
                        if (realLen == readLen)
                            break;
                        readLen = readLen - realLen;
                        if (readLen <= 0)
                            break;
                        xmlByte = new byte[readLen];

                        realLen = IPhoneConnector.AppleMobileDeviceAPI.AMDServiceConnectionReceive(_socket_fd, xmlByte, readLen);
                        if (realLen <= 0)
                        {
                            break;
                        }
                    }

                    rlt = tmpByteList.ToArray();
                    tmpByteList.Clear();
                }
            }

            return rlt;
        }

        /// <summary>
        /// Returns a new array with the bytes in reverse order and leaves the input unchanged.
        /// </summary>
        private byte[] ReByte(byte[] SourceByte)
        {
            byte[] tmpByteLen = new byte[SourceByte.Length];
            if (SourceByte != null && SourceByte.Length > 0)
            {
                int m = SourceByte.Length - 1;
                for (int i = 0; i < SourceByte.Length; i++)
                {
                    tmpByteLen[i] = SourceByte[m];
                    m--;
                }
            }
            return tmpByteLen;
        }
    }
}
