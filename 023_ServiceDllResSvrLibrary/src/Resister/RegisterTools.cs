/*
 * Supplies the registration host and endpoint templates, a process-wide singleton that derives and
 * caches machine identifiers, and helpers for quota levels, network time and connectivity.
 * GetComputerCpuID has two paths. The new one joins WMI serials of the processor, board, BIOS and
 * disk and hashes them as MD5 hex or as a string hash, falling back to the product UUID. The
 * legacy one tries the C: volume serial, the Windows ProductId registry value, then a GUID stored
 * in config or newly made. Both paths write the static ProcessID; each mode caches its result in
 * its own instance field so later calls skip the queries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Utilities.AppTool;
using Utilities.FileOperation;
using System.Security.Cryptography;
using Microsoft.Win32;
using Utilities.Extensions;
using Utilities.EncryptAndDecrypt;
using Utilities.Config;

namespace Service.DllResSvrLibrary.Resister
{
    public class RegisterTools
    {
        #region Fields

        /// <summary>
        /// The registration server; the app setting "RegisterHost" points it at another one.
        /// </summary>
        public static string Host = System.Configuration.ConfigurationManager.AppSettings["RegisterHost"] ?? "https://anytrans.example/";

        internal static readonly string conifgpath = ApplicationTool.GetAppConfigSaveFolderPath() + "Record";
        #endregion
        internal static readonly string activiteUrl = "{0}api/v3/activation";
        internal static readonly string bindUrl = "{0}api/v3/bind";
        internal static readonly string ConsumeUrl = "{0}api/v3/consume";
        /// <summary>
        /// 获取设备绑定状态
        /// </summary>
        internal static readonly string checkUrl = "{0}api/v3/check";
        /// <summary>
        /// Sent as the Version header on every request by RequestHttpData; it is empty until a
        /// caller assigns it.
        /// </summary>
        public static string SoftwareVersion = "";
        #region Properties

        public string Lang { get; set; } = "en";

        #endregion

        #region Fields

        /// <summary>
        /// Guards singleton creation in GetInstence so concurrent first calls build only one
        /// instance.
        /// </summary>
        static object _objLock = new object();
        static RegisterTools _instence = null;
        /// <summary>
        /// hash 加密后的ID
        /// </summary>
        static string ProcessID = null;
        string regComputerID = "";   // 只进行hash，用于绑定使用
        string newComputerID = "";   // 转换前面几位 + hash，用于获取信息使用
        string oldComputerID = "";   // 老版本id，兼容旧用户
        #endregion
        public RegisterTools()
        {

        }
        /// <summary>
        /// Returns the single shared instance and creates it under the lock on first use.
        /// </summary>
        public static RegisterTools GetInstence()
        {
            lock (_objLock)
            {
                if (_instence == null)
                {
                    _instence = new RegisterTools();
                }
                else
                {
                    return _instence;
                }

                return _instence;
            }
        }


        /// <summary>
        /// 获取当前计算机的CPUID
        /// </summary>
        /// <param name="isUseNewWay">是否使用新的处理方式,主要主板、cpu变更方式处理</param>
        /// <param name="isUseNewHash">是否使用新的算法计算显示前端的ID显示</param>
        /// <returns></returns>
        public string GetComputerCpuID(bool isUseNewWay = false, bool isUseNewHash = false)
        {
            // The new path keeps two caches: regComputerID for the MD5 variant and newComputerID
            // for the string-hash variant. A filled cache for the requested variant is returned
            // without querying WMI.
            if (isUseNewWay)
            {
                if (isUseNewHash)
                {
                    if (!string.IsNullOrEmpty(regComputerID))
                    {
                        return regComputerID;
                    }
                }
                else if (!string.IsNullOrEmpty(newComputerID))
                {
                    return newComputerID;
                }
                try
                {
                    // Each identifier call returns the first instance's property that converts to
                    // text, or "" when there is none.
                    string cpu = identifier("Win32_Processor", "ProcessorId");
                    string board = identifier("Win32_BaseBoard", "SerialNumber");
                    string bios = identifier("Win32_BIOS", "SerialNumber");
                    string disk = identifier("Win32_DiskDrive", "SerialNumber");

                    if (IsCheckVersion())
                    {
                        disk = "";
                    }
                    Console.WriteLine("CPU ID:" + cpu);
                    Console.WriteLine("主板 ID:" + board);
                    Console.WriteLine("BIOS ID:" + bios);
                    Console.WriteLine("Disk ID:" + disk);

                    // The four serials are joined in fixed order with no separator before hashing,
                    // so any change to one of them changes the ID.
                    var macTmp = cpu + board + bios + disk;
                    if (isUseNewHash)
                    {
                        // MD5 of the UTF-8 bytes as 32 lowercase hex characters.
                        ProcessID = GetMD5WithString(macTmp);
                    }
                    else
                    {
                        // Decimal text of the string hash code, which can carry a minus sign, e.g.
                        // "-1234".
                        ProcessID = macTmp.GetHashCode().ToString();
                    }
                    // Logs the raw serials and the result at error level even when the call
                    // succeeds.
                    Trace.TraceError(string.Format("GetComputerCpuID isUseNewHash:{0} === mac:{1},{2},{3},{4} ==== macMD:{5}",
                        isUseNewHash, cpu, board, bios, disk, ProcessID));
                }
                catch (Exception ex)
                {
                    Trace.TraceError("GetComputerCpuID Exception:" + ex.Message);
                }

                // ProcessID is static, so after a WMI exception it still holds any value an
                // earlier call left in it; the product UUID is tried only when it is empty.
                if (string.IsNullOrEmpty(ProcessID))
                {
                    ProcessID = GetSystemId();
                }

                // Stores the result in the cache for the requested hash variant so the next call
                // with the same flags returns early.
                if (isUseNewHash)
                {
                    regComputerID = ProcessID;
                }
                else
                {
                    newComputerID = ProcessID;
                }
            }
            else
            {
                // The legacy path has its own cache, filled at the end of the first legacy call.
                if (!string.IsNullOrEmpty(oldComputerID))
                {
                    return oldComputerID;
                }
                // Because ProcessID is shared with the new path, a value left by an earlier
                // new-path call is adopted here without querying the volume serial.
                if (string.IsNullOrEmpty(ProcessID))
                {
                    try
                    {
                        // Reads the volume serial of drive C: through WMI and trims surrounding
                        // spaces.
                        ProcessID = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"").Properties["VolumeSerialNumber"].Value.ToString().Trim();
                    }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("Get computer id failed, message:" + ex.Message);
                    }
                }

                if (string.IsNullOrEmpty(ProcessID))
                {
                    try
                    {
                        // Registry.GetValue returns null for a missing key and "" for a missing
                        // value; the empty check that follows covers both.
                        ProcessID = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                                                     "ProductId", "");
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("GetComputerCpuID method," +
                                              "Registry.GetValue Message:" + ex.Message + ",Stack:" + ex.StackTrace);
                    }

                }

                if (string.IsNullOrEmpty(ProcessID))
                {
                    // Last resort: a machine code kept in the app's config. If it is empty, a new
                    // GUID is made and written back, so later runs reuse the same ID.
                    ProcessID = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.hklm, CSecondNodeKey.machine_code);
                    if (string.IsNullOrEmpty(ProcessID))
                    {
                        Trace.TraceInformation("MachineCode is NULL,Create New GUID as MachineCode!");
                        ProcessID = Guid.NewGuid().ToString();

                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.hklm, CSecondNodeKey.machine_code, ProcessID);
                    }
                }
                // Caches the legacy ID so later legacy calls return it directly.
                oldComputerID = ProcessID;
            }

            return ProcessID;
        }


        bool IsCheckVersion()
        {
            return false;
        }

        /// <summary>
        /// Scans the WMI class instances in order. An instance whose property is null throws inside
        /// ToString, the exception is swallowed, and the scan moves on to the next instance.
        /// </summary>
        private string identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            ManagementClass mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of input with MD5; each of the 16 bytes becomes two lowercase hex
        /// digits, giving a 32-character string.
        /// </summary>
        public static string GetMD5WithString(string input)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();


            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// 获取本机系统产品的UUID
        /// </summary>
        /// <returns></returns>
        string GetSystemId()
        {
            string systemProductValue = null;
            try
            {
                SelectQuery selectQuery = new SelectQuery("select * from Win32_ComputerSystemProduct");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectQuery))
                {

                    ManagementObjectCollection moCollection = searcher.Get();

                    // Every row overwrites systemProductValue, so the last row's UUID wins; null
                    // is returned when there are no rows or the query throws.
                    foreach (ManagementBaseObject mo in moCollection)
                    {
                        using (mo)
                        {
                            systemProductValue = mo["UUID"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetSystemId Exception:" + ex.Message);
            }
            return systemProductValue;
        }




        /// <summary>
        /// 根据配额等级获取配额
        /// </summary>
        /// <param name="quotaValue"></param>
        /// <returns></returns>
        public int QuotaConvert(int quotaValue)
        {
            int result = 0;
            // Maps a quota level to a count: -1 and 0 give 1, 1 to 4 give level+1, 5 gives 10, 6
            // gives 20, 7 gives 60, 8 gives 100, 9 gives Int32.MaxValue, and any other level gives
            // 0.
            switch (quotaValue)
            {
                case -1:
                    result = 1;
                    break;
                case 0:
                    result = 1;
                    break;
                case 1:
                    result = 2;
                    break;
                case 2:
                    result = 3;
                    break;
                case 3:
                    result = 4;
                    break;
                case 4:
                    result = 5;
                    break;
                case 5:
                    result = 10;
                    break;
                case 6:
                    result = 20;
                    break;
                case 7:
                    result = 60;
                    break;
                case 8:
                    result = 100;
                    break;
                case 9:
                    result = Int32.MaxValue;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        #region 校对/获取时间



        /// <summary>
        /// Reads the HTTP Date header from public sites, in order, and stops at the first one that
        /// answers with it. TimeZone -1 returns local time; any other value returns UTC shifted by
        /// that many hours.
        /// </summary>
        public DateTime? GetHttpWebDate(int TimeZone = -1)
        {
            DateTime? result = null;
            string[] urlArray = new string[] { "http://www.apple.com", "http://www.microsoft.com/", "http://www.bing.com", "http://www.google.com" };
            if (urlArray?.Count() > 0)
            {
                for (int i = 0; i < urlArray?.Count(); i++)
                {
                    try
                    {
                        // Each site is fetched with a default WebRequest, and the response is
                        // disposed before the next attempt.
                        using (System.Net.WebResponse webResponse = System.Net.WebRequest.Create(new System.Uri(urlArray[i])).GetResponse())
                        {
                            System.Net.WebHeaderCollection headers = webResponse.Headers;
                            if (headers != null && headers.Count > 0)
                            {
                                // The Date header is in GMT text such as "Mon, 06 Feb 2017
                                // 10:25:01 GMT".
                                string netTime = headers.Get("Date");
                                if (!string.IsNullOrEmpty(netTime))  //根据自己需求将获取到的DateTime进行加减日转换后赋给实例化的DateTime类
                                {
                                    if (TimeZone == -1)
                                    {
                                        var t = Convert.ToDateTime(netTime, new CultureInfo("en-US"));
                                        result = t.ToLocalTime();
                                    }
                                    else
                                    {
                                        // Example: with TimeZone 8, 10:25:01 GMT becomes 10:25:01
                                        // UTC and then 18:25:01.
                                        var t = Convert.ToDateTime(netTime, new CultureInfo("en-US"));//(2017/2/6,星期一，10:25:01 GMT)
                                        t = t.ToUniversalTime();//UTC时间
                                        result = t.AddHours(TimeZone);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failed site resets result to null and the loop goes on to the next
                        // URL, so null is returned only when every site fails or sends no Date.
                        result = null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// wininet's InternetGetConnectedState reports whether the system sees any connection; the
        /// flags it writes into dwFlage are not used.
        /// </summary>
        [DllImport("wininet.dll")]
        static extern bool InternetGetConnectedState(ref int dwFlage, int dwReserved);
        public bool VerifyInternetConnected()
        {
            int dwFlage = 0;

            //如果互联网可通

            if (InternetGetConnectedState(ref dwFlage, 0))
            {
                //连接互联网


                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        //获取当前日期
        public DateTime GetDateTimeNow()
        {
            // Goes through the singleton rather than this instance and falls back to the local
            // clock when no site supplies a date.
            var dt = GetInstence().GetHttpWebDate();
            var result = dt ?? DateTime.Now;

            return result;
        }
    }
}
