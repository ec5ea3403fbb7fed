/*
 * Photo item, album and custom album kinds. Several members are aliases that share a value with
 * another name.
 */
namespace DorlaNo.Parsers.Photo
{
    public enum PhotoTypeEnum
    {
        Image = 0,
        Video = 1,
        SlowMov = 2,
        TimeLapse = 3,
        Burst = 4,
        LivePhoto = 5,
        Panoramas = 6

    }
    public enum AlbumTypeEnum
    {
        Other = 0,
        CameraRoll = 1,
        PhotoLibrary = 2,
        CustomerAlbum = 3,
        PhotoShare=4,
        PhotoStream=5,
        /// <summary>
        /// These are aliases: Normal is 1, Photocubes 2, SmartAlbum 3 and Shared 4. Enum.ToString
        /// on such a value may print either name.
        /// </summary>
        Normal = CameraRoll,
        Photocubes = PhotoLibrary,
        Shared = PhotoShare,
        SmartAlbum = CustomerAlbum
    }
    public enum CustomerTypeEnum
    { 
        Other=0,
        PhotoStream = 1,
        PhotoVideo = 2,
        PhotoTimeLapse = 3,
        Panoramas = 4,
        SlowMovie = 5,
        LivePhoto = 6,
        Burst = 7,
        Screenshot = 8,
        Selfies = 9,
        Location = 10,
        Favorite = 11,
        Whatsapp = 12,
        /// <summary>
        /// Unknown equals Other; both are 0.
        /// </summary>
        Unknown = Other
    }
}
