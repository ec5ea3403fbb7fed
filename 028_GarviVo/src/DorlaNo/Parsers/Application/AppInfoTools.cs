/*
 * Wraps a connected device's file-system provider as an IPhone connection and uses it to read app
 * icons and to look up app display names by bundle key. The constructor caches the connection.
 * OpenAppSpringBoard fetches it again if it was missing and opens the icon channel. GetAppIconData
 * reads icons through that channel and closes and reopens it once when a read comes back empty.
 * Display-name lookups read a per-instance dictionary, which CheckInstalliBooksApp asks
 * GetDeskTopAppNames to fill whenever it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo;
using ToolsHelper.SysLog;

namespace DorlaNo.Parsers.Application
{
    /// <summary>
    /// 获取程序信息类
    /// </summary>
    public class AppInfoTools
    {
        /// <summary>
        /// 构造函数重载
        /// </summary>
        /// <param name="zentevan"></param>
        public AppInfoTools(ZenteVan zentevan)
        {
            // A null zentevan is accepted and leaves _iphone null. CloseAppSpringBoard,
            // GetAppIconData and ReadImportAppIconData use _iphone without a null check, so they
            // need a connection set up here or by OpenAppSpringBoard first.
            _zentevan = zentevan;
            appNameDicts = new Dictionary<string, string>();
            if (_zentevan!=null)
            {
                object iphoneProvider = _zentevan.FileSystem.GetProvider();
                // The explicit cast throws InvalidCastException if the provider is of another
                // type; only a null provider leaves _iphone null.
                _iphone = iphoneProvider != null ? (IPhoneConnector.IPhone)iphoneProvider : null;
            }
        }

        #region 获取 Ios8介绍 程序iBooks 是否存在
        /// <summary>
        /// 获取 Ios8介绍 程序iBooks 是否存在-判断是否缺少读取图片
        /// </summary>
        /// <returns></returns>
        public bool CheckInstalliBooksApp()
        {
            bool result = false;
            if (appNameDicts==null)
            {
                appNameDicts = new Dictionary<string, string>();
            }

            // The names are filled only while the dictionary is empty, so later calls reuse the
            // cached names. A device whose list stays empty triggers a fresh fill on every call.
            if (appNameDicts.Count==0)
            {
                GetDeskTopAppNames(false);
            }

            // Keys are bundle identifiers, and this match is exact and case-sensitive under the
            // dictionary's default comparer.
            if (appNameDicts != null && appNameDicts.ContainsKey("com.apple.iBooks"))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        #endregion

        #region 获取程序Displayname程序显示的名称
        /// <summary>
        /// 获取程序Displayname程序显示的名称
        /// </summary>
        /// <param name="AppKey"></param>
        /// <returns></returns>
        public string GetAppDisplayName(string AppKey)
        {
            string Content = "";
            // Returns an empty string, not null, for an unknown key or an empty dictionary. A null
            // AppKey with a non-empty dictionary makes ContainsKey throw ArgumentNullException.
            if (appNameDicts != null && appNameDicts.Count > 0 && appNameDicts.ContainsKey(AppKey))
            {
                Content = appNameDicts[AppKey];
            }
            return Content;
        }

        public void GetDeskTopAppNames(bool isRefresh)
        {
             
        }
        #endregion

        #region 获取所有程序名称信息
        /// <summary>
        /// 获取所有程序名称信息
        /// </summary>
        /// <param name="targetipod"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetAllAppName(ZenteVan targetipod)
        {
            // targetipod is dereferenced without a check, so it must be non-null; the instance's
            // own _zentevan is not used here.
            object iphoneProvider = targetipod.FileSystem.GetProvider();

            if (iphoneProvider != null)
            {
                IPhoneConnector.IPhone _iPhone = (IPhoneConnector.IPhone)iphoneProvider;
            }
            Dictionary<string, string> allNamesDict = new Dictionary<string, string>();
            return allNamesDict;
        }
        #endregion

        #region 开启读取通信
        /// <summary>
        /// 开启springboard，需要IphoneUsbRead.dll
        /// </summary>
        /// <returns></returns>
        public bool OpenAppSpringBoard()
        {
            // With no device there is nothing to open, so false comes back before any connection
            // lookup.
            if (_zentevan == null)
            {
                return false;
            }
            // Fetches the connection again if the constructor got none. If the provider is still
            // null, false is returned.
            if (_iphone == null)
            {
                object iphoneProvider = _zentevan.FileSystem.GetProvider();
                _iphone = iphoneProvider != null ? (IPhoneConnector.IPhone)iphoneProvider : null;
            }
            // Returns true only when a connection exists and InitAppIconSpringBoard reports
            // success. The channel then stays open until CloseAppSpringBoard or
            // ReadImportAppIconData closes it.
            if (_iphone != null && _iphone.InitAppIconSpringBoard())
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 关闭读取通信
        /// <summary>
        /// 关闭springboard，需要IphoneUsbRead.dll
        /// </summary>
        public void CloseAppSpringBoard()
        {
            _iphone.CloseAppIconconnect();
        }

        #endregion

        #region 获取icon图片，需IphoneUsbRead.dll

        /// <summary>
        /// 获取icon图片，需IphoneUsbRead.dll
        /// </summary>
        /// <param name="AppKey"></param>
        /// <returns></returns>
        public byte[] GetAppIconData(string AppKey)
        {
            byte[] Content = null;
            try
            {
                Content = _iphone.GetAppIconDatas(AppKey);

                // A null or empty icon is treated as a stale channel: the channel is closed and
                // reopened, and the read is retried exactly once. If reopening fails, the first
                // empty result is returned.
                if (Content == null || Content.Count() == 0)
                {
                    CloseAppSpringBoard();
                    bool flag = OpenAppSpringBoard();
                    if (flag)
                    {
                        Content = _iphone.GetAppIconDatas(AppKey);
                    }
                }             
            }
            catch (Exception ex)
            {
                // Any failure, including one during the reopen, is logged with its stack trace and
                // turned into a null result, so callers never get an exception from here.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                Content = null;
            }
            return Content;
        }
        #endregion

        #region 读取导入的icon图片，需IphoneUsbRead.dll

        /// <summary>
        /// 读取导入的icon图片，需IphoneUsbRead.dll
        /// </summary>
        /// <param name="Appkey"></param>
        /// <returns></returns>
        public byte[] ReadImportAppIconData(string Appkey)
        {
            byte[] Content = null;
            // Opens the icon channel itself and closes it after the read, so the channel is closed
            // on return. If opening fails, null is returned without any read.
            bool result = _iphone.InitAppIconSpringBoard();
            if (result)
            {
                Content = GetAppIconData(Appkey);
                // GetAppIconData catches its own exceptions, so this close runs after every read
                // attempt, including one that reopened the channel.
                _iphone.CloseAppIconconnect();
            }
            return Content;
        }
        #endregion

        private ZenteVan _zentevan;
        private IPhoneConnector.IPhone _iphone;
 
        /// <summary>
        /// Maps bundle key to display name. Created in the constructor, and created again by
        /// CheckInstalliBooksApp if it has become null.
        /// </summary>
        private Dictionary<string,string> appNameDicts;
    }
}
