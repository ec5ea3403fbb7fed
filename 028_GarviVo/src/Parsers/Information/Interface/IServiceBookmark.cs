/*
 * A bookmark contract bound to a ZenteVan device. It adds open and close service calls, a validity
 * check, a count query and raw object access, plus insert, modify and delete over lists that
 * report success as a bool.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IServiceBookmark:IBookmarkBase
    {
        ZenteVan devicePod { get; set; }

        bool CheckBookmarkValid();
        bool InsertBookmarks(List<Bookmark> bookmarks);
        bool ModifyBookmarks(List<Bookmark> bookmarks);
        bool DeleteBookmarks(List<Bookmark> bookmarks);
        int QueryBookmarksCount();
        object getBookmarkObject();
        bool OpenBookmarkService();
        void CloseBookmarkService();
    }
}
