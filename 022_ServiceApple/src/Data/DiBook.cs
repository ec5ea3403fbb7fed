/*
 * Builds the book list through the book manager in a fixed order: create the collections, read
 * books from the plist, and load each collection's books, then copy BookTracks.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Photo;
using GarviVo.Parsers;
using GarviVo.Parsers.iTunesDB;

namespace Service.Apple.Data
{
    class DiBook : DBase<Track>
    {
        protected override List<Track> OnLoadData()
        {
            List<Track> tracks = new List<Track>();
            GarviVo.Parsers.IBookManager iBookManage = new GarviVo.Parsers.IBookManager(Device);
            iBookManage.CreateBooksCollections();
            iBookManage.GetiBooksByPlist();
            var collectionList = iBookManage.BookCollectionList;
            if (collectionList != null)
            {
                foreach (var collection in collectionList)
                {
                    // Any return value is ignored; the books are read from BookTracks after every
                    // collection has been loaded.
                    iBookManage.GetCollectionBooks(collection.CollectionKey, collection.CollectionType);
                }
            }
            if (iBookManage.BookTracks != null)
            {
                tracks.AddRange(iBookManage.BookTracks);
            }
            return tracks;
        }
    }
}
