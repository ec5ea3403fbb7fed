/*
 * Reads, counts, inserts, modifies and deletes the device's bookmarks over a mobile sync session
 * on the bookmark domain, through a MobieSyncBase helper. The device must be set through devicePod
 * and OpenBookmarkService must succeed before the query and change methods run, since they use the
 * helper's sync service directly. Reads turn the reply dictionary, keyed by record key, into
 * Bookmark objects. Writes wrap each Bookmark as a one-entry dictionary in an
 * SDMessageProcessChanges message. Each operation ends the session only while the sync status is
 * still up.
 */
using GarviVo.CommonEnum;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Plist;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace GarviVo.Parsers.Information.Service
{
    public class Service_Bookmark : IServiceBookmark, IBookmarkBase
    {
        #region fields

        /// <summary>
        /// Last query reply dictionary, stored by QueryBookmarks; its keys are bookmark record keys
        /// and its values are per-bookmark field dictionaries.
        /// </summary>
        private Dictionary<string, object> AllBookmarksDict;

        /// <summary>
        /// Set from outside to stop InsertBookmarks before its next item; the loop resets it to
        /// false when it stops, so one set stops only one run.
        /// </summary>
        public bool isSkip = false;

        private MobieSyncBase mobieSyncInstence;
        private ZenteVan _zentevan;

        /// <summary>
        /// Raised once for each bookmark that InsertBookmarks sends, after that bookmark's reply
        /// wait, with the bookmark's name.
        /// </summary>
        public delegate void AddBoomarkCompleteHandler(string bookmarkName);
        public event AddBoomarkCompleteHandler AddBoomarkCompleteEvent;

        #endregion

        #region cons

        public Service_Bookmark()
        {
            // The helper is created once and kept for the life of this service; its zentevan is
            // filled only when devicePod is set or the service is opened.
            mobieSyncInstence = new MobieSyncBase();
        }

        #endregion

        /// <summary>
        /// True when the device's data_sync plist lists Bookmarks with "iCloud" among its Sources,
        /// or a non-empty Bookmarks entry with no Sources key. False when Sources is empty,
        /// Bookmarks is missing, or the device or plist can't be read.
        /// </summary>
        public bool CheckBookmarkValid()
        {
            return mobieSyncInstence.IsICloudOpen(ServiceType.Bookmarks);
        }

        public List<Bookmark> QueryBookmarks()
        {
            List<Bookmark> bookmarks = null;

            try
            {
                // Opens the query session and keeps the first dictionary found in the reply, which
                // holds the device's bookmark records.
                List<object> replyMessage = mobieSyncInstence.StartQuerySession(ServiceParameter.BookmarkDomain);
                Dictionary<string, object> dictReply = mobieSyncInstence.GetDictionaryFromReply(replyMessage);
                AllBookmarksDict = dictReply;

                // Keeps sending the sync service's pending message until the device answers
                // SDMessageDeviceReadyToReceiveChanges or no reply comes back; a reply that can't
                // be parsed also arrives as null and ends the loop.
                do
                {
                    replyMessage = mobieSyncInstence.SendMessageGetReply(mobieSyncInstence.mobieSync.SendMsg, true);
                }
                while (replyMessage != null && replyMessage[0].ToString().Trim() != "SDMessageDeviceReadyToReceiveChanges");

                // Ends the session only while sync is still up, then converts the records even if
                // the loop stopped on a null reply.
                if (mobieSyncInstence.mobieSync.MobileSyncStatus)
                {
                    mobieSyncInstence.EndSession(ServiceParameter.BookmarkDomain);
                }

                // A null dictionary yields an empty list; any exception in the steps above is
                // logged, and the method returns null instead.
                bookmarks = ConvertDictionaryToBookmarks(dictReply);
            }
            catch (Exception exc)
            {
                LogMessager.WriteInfo(string.Format("QueryBookmarks Failed!Message:{0},Stack:{1}", exc.Message, exc.StackTrace));
            }

            return bookmarks;
        }

        public int QueryBookmarksCount()
        {
            int count = 0;
            // Counts without the ready-to-receive exchange that QueryBookmarks does, and keeps the
            // last dictionary in the reply rather than the first.
            List<object> replyMessage = mobieSyncInstence.StartQuerySession(ServiceParameter.BookmarkDomain);
            Dictionary<string, object> dictSet = null;
            if (replyMessage != null)
            {
                foreach (object item in replyMessage)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(item.GetType()))
                    {
                        dictSet = (Dictionary<string, object>)item;
                    }
                }
            }

            if (dictSet != null)
            {
                // Adds one for each field name containing "url" in each record; for example, two
                // link records with a "url" field and one folder record without it give a count of
                // 2.
                foreach (object bookmark in dictSet.Values)
                {
                    foreach (string key in (bookmark as Dictionary<string, object>).Keys)
                    {
                        if (key.Contains("url"))
                        {
                            count++;
                        }
                    }
                }
            }
            if (mobieSyncInstence.mobieSync.MobileSyncStatus)
            {
                mobieSyncInstence.EndSession(ServiceParameter.BookmarkDomain);
            }
            return count;
        }

        public bool InsertBookmarks(List<Bookmark> bookmarks)
        {
            // InsertSession sends nothing when the sync service is missing or the domain or anchor
            // from ServiceParameter is empty; the loop below runs either way.
            mobieSyncInstence.InsertSession(ServiceParameter.BookmarkDomain, ServiceParameter.BookmarkAnchor);
            foreach (var item in bookmarks)
            {
                if (isSkip)
                {
                    isSkip = false;
                    break;
                }
                // Each bookmark goes in its own message, serialized as an XML plist. The reply is
                // waited for but not examined, so the method returns true whatever the device
                // answered.
                string sendMsg = PListReadWrite.writeXml(PrepareBookmarkPlist(item, InformationOperationType.Insert));
                mobieSyncInstence.SendMessageGetReply(sendMsg, true);
                if (AddBoomarkCompleteEvent != null)
                {
                    AddBoomarkCompleteEvent(item.Name);
                }
            }
            if (mobieSyncInstence.mobieSync.MobileSyncStatus)
            {
                mobieSyncInstence.EndSession(ServiceParameter.BookmarkDomain);
            }
            return true;
        }

        public bool ModifyBookmarks(List<Bookmark> bookmarks)
        {
            // Same flow as insert, but with the modify session and without the skip flag or the
            // completion event.
            mobieSyncInstence.ModifySession(ServiceParameter.BookmarkDomain, ServiceParameter.BookmarkAnchor);
            foreach (Bookmark item in bookmarks)
            {
                string sendMsg = PListReadWrite.writeXml(PrepareBookmarkPlist(item, InformationOperationType.Modify));
                mobieSyncInstence.SendMessageGetReply(sendMsg, true);
            }
            if (mobieSyncInstence.mobieSync.MobileSyncStatus)
            {
                mobieSyncInstence.EndSession(ServiceParameter.BookmarkDomain);
            }
            return true;
        }

        public bool DeleteBookmarks(List<Bookmark> bookmarks)
        {
            string sendMsg = "";
            // Deletions are sent inside the session opened by ModifySession; each message carries
            // only the bookmark's key.
            mobieSyncInstence.ModifySession(ServiceParameter.BookmarkDomain, ServiceParameter.BookmarkAnchor);
            foreach (Bookmark item in bookmarks)
            {
                sendMsg = PListReadWrite.writeXml(PrepareBookmarkPlist(item, InformationOperationType.Delete));
                mobieSyncInstence.SendMessageGetReply(sendMsg, true);
            }
            if (mobieSyncInstence.mobieSync.MobileSyncStatus)
            {
                mobieSyncInstence.EndSession(ServiceParameter.BookmarkDomain);
            }
            return true;
        }

        #region private method

        private List<object> PrepareBookmarkPlist(Bookmark bookmark, InformationOperationType operateType)
        {
            // Message layout, in order: command name, domain, the change dictionary, false, and
            // then the marker string.
            List<object> plistObj = new List<object>();

            plistObj.Add("SDMessageProcessChanges");
            plistObj.Add(ServiceParameter.BookmarkDomain);

            Dictionary<string, object> sub_Items = new Dictionary<string, object>();
            if (operateType == InformationOperationType.Insert)
            {
                sub_Items = ConvertBookmarksToDictionary(bookmark);
            }
            else if (operateType == InformationOperationType.Modify)
            {
                sub_Items = ConvertBookmarksToDictionary(bookmark);
            }
            else if (operateType == InformationOperationType.Delete)
            {
                // A delete entry maps the bookmark key to the marker string instead of to a field
                // dictionary.
                sub_Items.Add(bookmark.Key, "___EmptyParameterString___");
            }
            plistObj.Add(sub_Items);
            plistObj.Add(false);
            plistObj.Add("___EmptyParameterString___");
            return plistObj;
        }

        /// <summary>
        /// Covert the data which dictionary type return to Bookmark instance.
        /// </summary>
        /// <param name="dictConverted">the source data</param>
        /// <returns></returns>
        private List<Bookmark> ConvertDictionaryToBookmarks(Dictionary<string, object> dictConverted)
        {
            List<Bookmark> bookmarks = new List<Bookmark>();

            // A null input gives an empty list, not null.
            if (dictConverted == null)
            {
                return bookmarks;
            }

            foreach (KeyValuePair<string, object> item in dictConverted)
            {
                Bookmark bmk = new Bookmark();
                bmk.Key = item.Key;

                Dictionary<string, object> childDict = new Dictionary<string, object>();
                // Each value must be a field dictionary; any other type throws an
                // InvalidCastException, which QueryBookmarks catches and logs.
                childDict = (Dictionary<string, object>)item.Value;

                foreach (string childKey in childDict.Keys)
                {
                    if (childKey != null)
                    {
                        switch (childKey)
                        {
                            case "name":
                                // A null name or url becomes an empty string, but a non-string
                                // value throws on the cast.
                                bmk.Name = childDict[childKey] == null ? "" : (string)childDict[childKey];
                                break;
                            case "com.apple.syncservices.RecordEntityName":
                                {
                                    bmk.RecordEntityName = (string)childDict[childKey];
                                    // Case-insensitive substring test, so any entity name
                                    // containing "folder", such as one ending in ".Folder", marks
                                    // the item as a folder.
                                    if (bmk.RecordEntityName.ToLower().Contains("folder"))
                                    {
                                        bmk.IsFolder = true;
                                    }
                                    break;
                                }
                            case "url":
                                bmk.Url = childDict[childKey] == null ? "" : (string)childDict[childKey];
                                break;
                            case "parent":
                                {
                                    List<object> parentKeys = childDict[childKey] == null ? null : (List<object>)childDict[childKey];
                                    if (parentKeys != null)
                                    {
                                        // Every parent entry is cast to string and appended in
                                        // order to ParentKeys.
                                        foreach (string item1 in parentKeys)
                                        {
                                            bmk.ParentKeys.Add(item1);
                                        }
                                    }
                                    break;
                                }
                            case "position":
                                // Unboxes straight to long, so the position must arrive as a
                                // 64-bit integer; a boxed int or double throws.
                                bmk.Position = (long)childDict[childKey];
                                break;
                            default:
                                break;
                        }
                    }
                }
                bookmarks.Add(bmk);
            }
            return bookmarks;
        }

        /// <summary>
        /// Convert the bookmark instance to the dictionary type instance, because of the framework demand.
        /// </summary>
        /// <param name="item">the bookmark instance to be converted.</param>
        /// <returns></returns>
        private Dictionary<string, object> ConvertBookmarksToDictionary(Bookmark item)
        {
            Dictionary<string, object> parentDictionary = new Dictionary<string, object>();

            Dictionary<string, object> sub_Items = new Dictionary<string, object>();
            // An empty name or url is left out of the record, while the entity name is always
            // written, even when it is null.
            if (!string.IsNullOrEmpty(item.Name))
            {
                sub_Items.Add("name", item.Name);
            }
            sub_Items.Add("com.apple.syncservices.RecordEntityName", item.RecordEntityName);
            if (!string.IsNullOrEmpty(item.Url))
            {
                sub_Items.Add("url", item.Url);
            }
            // Only the first parent key is sent, wrapped in a one-item list to match the shape
            // that the reader accepts.
            if ((item.ParentKeys != null) && (item.ParentKeys.Count > 0))
            {
                List<object> parent = new List<object>();
                parent.Add(item.ParentKeys[0]);
                sub_Items.Add("parent", parent);
            }
            // The position is written for every bookmark, including a position of 0.
            if (!string.IsNullOrEmpty(item.Position.ToString()))
            {
                sub_Items.Add("position", item.Position);
            }
            // Returns a single-entry dictionary keyed by the bookmark's record key, which becomes
            // the change dictionary of the message.
            parentDictionary.Add(item.Key, sub_Items);

            return parentDictionary;
        }

        #endregion

        #region IServiceBookmark
        public ZenteVan devicePod
        {
            get
            {
                return _zentevan;
            }
            set
            {
                _zentevan = value;
                // Copies the device into the helper at once, so IsICloudOpen and OpenMobileSync
                // can see it.
                mobieSyncInstence.zentevan = _zentevan;
            }
        }

        public bool OpenBookmarkService()
        {
            // Passes the device again, so a sync helper whose zentevan was changed elsewhere still
            // opens on this one.
            mobieSyncInstence.zentevan = _zentevan;
            // False when no device is set, or when the sync service does not report itself up
            // after at most two start attempts.
            return mobieSyncInstence.OpenMobileSync(ServiceType.Bookmarks);
        }

        public void CloseBookmarkService()
        {
            // Stops the sync service if one was created; the helper and its service object are
            // kept for a later open.
            mobieSyncInstence.CloseMobileSync();
        }

        public object getBookmarkObject()
        {
            // Returns this same instance, so callers that hold only the interface can reach the
            // concrete class.
            return this;
        }
        #endregion
    }
}
