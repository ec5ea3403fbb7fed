using GarviVo.CommonEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.Plist;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

using System.IO;
using System.Threading;
using IPhoneConnector;
namespace GarviVo.Parsers.Information
{
    /// <summary>
    /// The class is MobieSyncBase, all service is inheritated from this class. This class contains some common methods
    /// </summary>
    public class MobieSyncBase
    {
        #region fields

        private IPhoneConnector.IPhone iphone;
        /// <summary>
        /// Static, so opens from every instance are serialized through one lock.
        /// </summary>
        private static readonly object syncLock = new object();
        private object lockMsg = new object();
        public MobileSyncService mobieSync;
        public ZenteVan zentevan;
        /// <summary>
        /// Counts IsICloudOpen calls; the count is never read.
        /// </summary>
        private int number = 0;

        #endregion
        /// <summary>
        /// Choice the serviceType and load the right service dll 
        /// </summary>
        /// <param name="serviceType">The serviceType is 
        /// the type of the service which u want open it 
        /// ,such as bookmark service.</param>
        /// <returns>If open the MobileSync was successfully, it will return true, else false.</returns>
        public bool OpenMobileSync(ServiceType serviceType)
        {
            bool isOpen = false;
            lock (syncLock)
            {
                // This local hides the iphone field, so opening never fills the cached device that
                // IsICloudOpen uses.
                IPhone iphone = zentevan != null ? zentevan.iPhoneObject : null;
                if (iphone == null)
                {
                    return isOpen;
                }
                if (mobieSync == null)
                {
                    mobieSync = new MobileSyncService();
                }

                try
                {
                    mobieSync.InitSyncService(iphone);
                    // Start is tried once more when the first attempt leaves the status false.
                    mobieSync.StartMobileSyncService();
                    if (!mobieSync.MobileSyncStatus)
                    {
                        mobieSync.StartMobileSyncService();
                    }
                }
                catch
                {
                    // After a failed open the service is dropped. Every later session call then
                    // returns early, and SendMessageGetReply throws.
                    mobieSync = null;
                    LogMessager.WriteInfo("Open Mobile Sync Is Error.");
                }
                if (mobieSync != null && mobieSync.MobileSyncStatus)
                {
                    isOpen = true;
                    return isOpen;
                }
                isOpen = false;
            }
            return isOpen;
        }

        /// <summary>
        /// Close the MobileSync service.
        /// </summary>
        public void CloseMobileSync()
        {
            if (mobieSync != null)
            {
                // Locks the service object itself, not syncLock, so a close does not wait for an
                // open in progress.
                lock (mobieSync)
                {
                    mobieSync.StopMobileSyncService();
                }

            }

        }

        /// <summary>
        /// Start the session with query data.
        /// </summary>
        /// <returns>the content return from the phone.</returns>
        public List<object> StartQuerySession(string domain)
        {
            if (mobieSync == null)
            {
                return null;
            }
            return mobieSync.StartQuerySessionWithDomain(domain);
        }

        /// <summary>
        /// End the session
        /// </summary>
        public void EndSession(string domain)
        {
            if (mobieSync == null)
            {
                return;
            }
            mobieSync.EndSessionWidthDomain(domain);
        }

        /// <summary>
        /// Insert the anchor message to the phone before insert new item to the phone
        /// the will receive the reply message from the phone.
        /// </summary>
        /// <param name="domainName">the domain name of the inserting service</param>
        /// <param name="anchor">the anchor of the inserting service</param>
        public void InsertSession(string domainName, string anchor)
        {
            if (mobieSync == null)
            {
                return;
            }
            // An empty domain or anchor is skipped without notice, and the caller still goes on
            // sending changes.
            if (string.IsNullOrEmpty(domainName) || string.IsNullOrEmpty(anchor))
            {
                return;
            }

            mobieSync.StartInsertSessionWithDomain(domainName, anchor);
        }

        /// <summary>
        /// Modify the anchor message to the phone before modify the exist item of the phone
        /// the will receive the reply message from the phone.
        /// </summary>
        /// <param name="domainName">the domain name of the inserting service</param>
        /// <param name="anchor">the anchor of the inserting service</param>
        public void ModifySession(string domainName, string anchor)
        {
            if (mobieSync == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(domainName) || string.IsNullOrEmpty(anchor))
            {
                return;
            }
            mobieSync.StartModifySessionWithDomain(domainName, anchor);
        }

        /// <summary>
        /// Delete the anchor message to the phone before delete the exist item
        /// of the phone,the will receive the reply message from the phone.
        /// </summary>
        /// <param name="domainName">the domain name of the inserting service</param>
        /// <param name="anchor">the anchor of the inserting service</param>
        public void DeleteSession(string domainName, string anchor)
        {
            if (mobieSync == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(domainName) || string.IsNullOrEmpty(anchor))
            {
                return;
            }
            mobieSync.StartDeleteSessionWithDomain(domainName, anchor);
        }

        /// <summary>
        /// Check the icloud whether it open for the current service.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public bool IsICloudOpen(ServiceType serviceType)
        {
            // The phone is asked anew on every call, with no result cached.
            number++;

            if (zentevan == null)
            {
                return false;
            }
            bool isOpen = false;
            object data = null;
            Dictionary<string, object> dict = null;
            try
            {
                // The device is cached on first use and not refreshed when zentevan changes later.
                if (iphone == null)
                {
                    iphone = zentevan.iPhoneObject;
                }
                string result = iphone.CopyValueForStr(null, ServiceParameter.iCloudService);

                if (!string.IsNullOrEmpty(result))
                {
                    data = (object)Utilities.Plist.PListReadWrite.readPlist(Encoding.UTF8.GetBytes(result));
                }
                else
                {
                    return isOpen;
                }
            }
            catch (Exception exc)
            {
                LogMessager.WriteInfo("Read iCloud State Exception! " + exc.Message);
                data = null;
            }

            if (data != null)
            {
                dict = data as Dictionary<string, object>;
                // The raw reply is written to disk for diagnosis before it is read.
                RecordiCloudData(data, serviceType.ToString());
            }

            if (dict != null && dict.Keys.Count() > 0)
            {
                if (dict.ContainsKey(serviceType.ToString()))
                {
                    Dictionary<string, object> dictServices = (Dictionary<string, object>)dict[serviceType.ToString()];
                    if (dictServices != null && dictServices.Count > 0)
                    {
                        List<object> dictSources = null;
                        if (dictServices.ContainsKey("Sources"))
                        {
                            dictSources = (List<object>)dictServices["Sources"];
                        }
                        // An empty Sources list means off. A missing Sources key counts as on, and
                        // so does a non-empty dictionary without it.
                        if (dictSources != null && dictSources.Count <= 0)
                        {
                            isOpen = false;
                        }
                        else if (dictSources != null && dictSources.Count > 0)
                        {
                            foreach (var item in dictSources)
                            {
                                // Compares exactly, with case, against "iCloud".
                                if (item.ToString().Equals("iCloud"))
                                {
                                    isOpen = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            isOpen = true;
                        }
                    }
                }
                else
                {
                    isOpen = false;
                }
            }
            else
            {
                isOpen = false;
            }
            LogMessager.WriteInfo(serviceType.ToString() + "iCloud Is Open:" + isOpen.ToString());
            return isOpen;
        }

        /// <summary>
        /// write the responsed information to file.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="serviceType"></param>
        private void RecordiCloudData(object data, string serviceType)
        {
            string folderPath = CommonTools.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(folderPath))
            {
                try
                {
                    // Overwrites one file per service type each time, so only the latest reply is
                    // kept.
                    folderPath = Path.Combine(folderPath, "ErrorLog");
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);
                    string plistFile = Path.Combine(folderPath, "icloud_data_" + serviceType + ".plist");
                    Tools.TryDeleteFile(plistFile);
                    PListReadWrite.writeBinary(data, plistFile);
                }
                catch (Exception exc)
                {
                    LogMessager.WriteInfo("RecordiCloudData iCloud Data Exception:" + exc.Message + "");
                }
            }
        }

        /// <summary>
        /// Send message to phone and get the reply from it.
        /// </summary>
        /// <param name="SendMsg">the message to be sent to phone.</param>
        /// <returns>the reply message return from the phone.</returns>
        public List<object> SendMessageGetReply(string SendMsg, bool waitingReply)
        {
            List<object> replyMessage = null;
            byte[] data = null;
            // Throws when the service is null, because nothing here checks it.
            data = mobieSync.SendReciveMessage(SendMsg, waitingReply);
            if (data != null)
            {
                try
                {
                    // A reply whose root is not an array fails the cast, is logged, and returns
                    // null.
                    replyMessage = (List<object>)PListReadWrite.readPlist(data);
                }
                catch (Exception exc)
                {
                    replyMessage = null;
                    LogMessager.WriteInfo("Send Message Get Rely Is Error. Exception:" + exc.Message);
                }

            }
            else
            {
                // Pauses 100 ms on an empty read, so polling loops like QueryBookmarks do not spin
                // hot.
                Thread.Sleep(100);
            }
            return replyMessage;
        }

        /// <summary>
        /// Get a dictionary from the replyMessage.
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetDictionaryFromReply(List<object> replyMessage)
        {
            Dictionary<string, object> dictSet = null;
            if (replyMessage != null && replyMessage.Count > 0)
            {
                foreach (object item in replyMessage)
                {

                    // Takes the first dictionary element. A null element in the reply throws here.
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(item.GetType()))
                    {
                        dictSet = (Dictionary<string, object>)item;
                        break;
                    }
                }
            }
            return dictSet;
        }

    }
}
