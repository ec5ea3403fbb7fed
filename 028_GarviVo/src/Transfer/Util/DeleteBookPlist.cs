using System;
using System.Collections.Generic;
using GarviVo.Util;
using Utilities.Plist;
using ToolsHelper.Tool;

namespace GarviVo.Transfer.Util
{
    public class DeleteBookPlist
    {
        private ZenteVan pod;
        public DeleteBookPlist(ZenteVan zentevan)
        {
            pod = zentevan;
        }

        /// <summary>
        /// Delete BookPlist Item
        /// </summary>
        /// <param name="DBIdList"></param>
        public void DeletePlistItem(List<string> DBIdList)
        {
            // 1. 从设备读取Books.plist
            // 2. 删除指定Persistent ID的书籍项
            // 3. 将修改后的plist写回设备
            iBookPlistParse parse = new iBookPlistParse();
            Dictionary<string, object> dic = parse.ParsePlist(pod);
            if (dic != null && dic.Count > 0)
            {
                // The cast throws if "Books" is missing or is not a list; the plist is saved back
                // either way whenever it parsed.
                List<object> booklist = (List<object>)dic["Books"];
                if (booklist != null && booklist.Count > 0)
                {
                    SearchDictionary(booklist, DBIdList);
                }
                // The whole dictionary is written back even when nothing matched, so the device
                // file is rewritten on every call.
                parse.SaveiBookPlist(pod, ref dic);
            }

        }

        private void SearchDictionary(List<object> booklist, List<string> DBIdList)
        {
            if (booklist != null && booklist.Count > 0)
            {
                List<object> resultList = new List<object>();
                // Matches are collected first and removed afterwards, because removing during
                // foreach would invalidate the enumerator.
                foreach (Object obj in booklist)
                {
                    if (obj is Dictionary<string, object>)
                    {
                        Dictionary<string, object> tempDic = obj as Dictionary<string, object>;
                        // The indexer throws KeyNotFoundException for a book dictionary with no
                        // "Persistent ID" key.
                        string PerId = tempDic["Persistent ID"] != null ? tempDic["Persistent ID"].ToString() : "";
                        // Find returns the matching id itself; this works because PerId is
                        // non-empty whenever it matches a non-empty id.
                        if (!string.IsNullOrEmpty(DBIdList.Find(d =>
                        {
                            if (d == PerId)
                            {
                                return true;
                            }
                            return false;
                        })))
                        {
                            resultList.Add(obj);
                        }
                    }
                }
                if (resultList != null && resultList.Count > 0)
                {
                    foreach (object obj in resultList)
                    {
                        booklist.Remove(obj);
                    }
                }
            }
        }
    }
}
