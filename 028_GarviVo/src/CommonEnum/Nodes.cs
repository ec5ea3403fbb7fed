/*
 * Category identifiers from Playlist to Apk, numbered 0 through 26 in declaration order with no
 * gaps, so the 27 values fit an array index directly. Category_Playlist is 0, which is also the
 * default value of a Nodes variable.
 */
namespace GarviVo.CommonEnum
{
    public enum Nodes
    {
        Category_Playlist = 0,
        Category_AllMedia = 1,
        Category_iBooks = 2,
        Category_Movies = 3,
        Category_Music = 4,
        Category_CloudMusic = 5,
        Category_MusicVideo = 6,
        Category_HomeVideo = 7,
        Category_PhotoVideo = 8,
        Category_PodCasts = 9,
        Category_Ringtone = 10,
        Category_TVShow = 11,
        Category_VoiceMemos = 12,
        Category_Audiobook = 13,
        Category_FileSystem = 14,
        Category_Applications = 15,
        Category_iTunesLib = 16,
        Category_iTunesU = 17,
        Category_Storage = 18,
        Category_Photos = 19,
        Category_Bookmark = 20,
        Category_Note = 21,
        Category_Contact = 22,
        Category_Calendar = 23,
        Category_Document = 24,
        Category_Compress = 25,
        Category_Apk = 26
    }
}
