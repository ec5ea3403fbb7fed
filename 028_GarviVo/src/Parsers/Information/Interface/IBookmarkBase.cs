/*
 * A minimal bookmark contract: one method returning a list of Bookmark objects.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBookmarkBase
    {
        List<Bookmark> QueryBookmarks();
    }
}
