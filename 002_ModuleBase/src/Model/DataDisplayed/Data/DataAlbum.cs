/*
 * Represents a photo album node in the data tree: its children are photo items, and it adds
 * nothing to leaf counts when empty because IsAsChildren is false. Search rebuilds the visible
 * children from the cached list. It keeps a child that matches, or one that still has matching
 * descendants after its own search. Selection builds the export list as a trimmed copy of the
 * album holding only the chosen photos. When the node has no original album, it returns the chosen
 * children's own data instead.
 */
using Module.Base.View;
using Project.Enums.Data;
using Resource.Utilities;
using System.Collections.Generic;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataAlbum : DataItemBase
    {
        public DataAlbum()
        {
            ItemType = DataCategory.IOS_Album;
            // With IsAsChildren false, an album with no children adds nothing to GetTotalCount or
            // GetCheckedCount, so an empty album never counts as a selectable item.
            IsAsChildren = false;
            CategoryIMG = ResourceManager.GetImageSourceValue("IMG_Photo_small");
        }

        public string AlbumName { get; set; }

        public int ItemCount { get; set; }

        public ImageSource categoryIMG;

        public ImageSource CategoryIMG
        {
            get => categoryIMG; set
            {
                SetProperty(ref categoryIMG, value);
            }
        }

        protected override void OnSearchData(string searchText)
        {
            // SearchData calls CacheData before this runs, so _cacheChild is filled and Child is
            // already cleared; this loop rebuilds the visible list from scratch.
            foreach (var item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    // A non-matching child is kept only if its own search leaves it at least one
                    // visible child, so the ancestors of a match stay on screen.
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                        Child.Add(item);
                }
            }
            base.OnSearchData(searchText);
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            // c counts down the remaining slots. With limitCount 2, the first two checked items
            // pass as c goes from 2 to 1 to 0, and the third hits c <= 0 and ends the loop. The
            // default of -1 skips the check and takes all.
            int c = limitCount;
            List<object> result = new List<object>();

            // IsChecked != false lets a partly checked album (null) through, since some of its
            // photos may be checked.
            if (IsChecked != false)
            {
                if (OriginalData != null)
                {
                    // A new album is built from the original and its photo list is emptied, so
                    // only the selected photos get added back. The OriginalData of every child
                    // taken here must be an IMBAlbum.Types.Photo, or the cast fails.
                    var album = new IMBAlbum((IMBAlbum)OriginalData);
                    album.Photo.Clear();

                    // While a filter or search is active, _cacheChild holds the full child list,
                    // so items hidden from view are still exported.
                    if (_cacheChild == null)
                    {
                        foreach (DataItemBase r in Child)
                        {
                            if (r.IsChecked == true)
                            {
                                // With isDeleted true only deleted photos are taken; with false
                                // every checked photo is taken.
                                if ((isDeleted && r.IsDeleted) || !isDeleted)
                                {
                                    if (limitCount >= 0)
                                    {
                                        if (c-- <= 0)
                                        {
                                            break;
                                        }
                                    }
                                    album.Photo.Add((IMBAlbum.Types.Photo)r.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (DataItemBase r in _cacheChild)
                        {
                            if (r.IsChecked == true)
                            {
                                if ((isDeleted && r.IsDeleted) || !isDeleted)
                                {
                                    if (limitCount >= 0)
                                    {
                                        if (c-- <= 0)
                                        {
                                            break;
                                        }
                                    }
                                    album.Photo.Add((IMBAlbum.Types.Photo)r.OriginalData);
                                }
                            }
                        }
                    }

                    // An album with no selected photos is left out rather than exported empty.
                    if (album.Photo.Count > 0)
                    {
                        result.Add(album);
                    }
                }
                else if (_cacheChild == null)
                {
                    // Without an original album the children's data is returned directly, and
                    // isDeleted is not applied on this path.
                    foreach (DataItemBase r in Child)
                    {
                        if (r.IsChecked == true)
                        {
                            if (limitCount >= 0)
                            {
                                if (c-- <= 0)
                                {
                                    break;
                                }
                            }
                            result.Add(r.OriginalData);
                        }
                    }
                }
                else
                {
                    foreach (DataItemBase r in _cacheChild)
                    {
                        if (r.IsChecked == true)
                        {
                            if (limitCount >= 0)
                            {
                                if (c-- <= 0)
                                {
                                    break;
                                }
                            }
                            result.Add(r.OriginalData);
                        }
                    }
                }
            }
            return result;
        }
    }
}
