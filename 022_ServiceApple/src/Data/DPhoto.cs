/*
 * Gathers a device's photos from three albums in the photo data refreshed for its serial: Normal,
 * Photocubes, and the SmartAlbum whose customer type is Whatsapp. LoadDataByAlbum takes the first
 * album that matches and returns its photos, or an empty list, so the combined result is not null.
 */
using System.Collections.Generic;
using System.Linq;
using IModel = DorlaNo.Parsers.Photo.NewPhoto;

namespace Service.Apple.Data
{
    class DPhoto : DBase<IModel>
    {
        protected override List<IModel> OnLoadData()
        {
            List<IModel> photos = new List<IModel>();
            // Keyed by SerialNumber, the same key AppleDeviceManager uses to clear photo caches
            // when a device is removed.
            var dataAccess = GarviVo.Parsers.Photo.PhotoManage.getInstence().RefreshPhotoData(Device.DeviceInfo.SerialNumber);
            if (dataAccess == null)
            {
                LogInfo("data access is empty");
                return photos;
            }
            // Appended in this fixed order; no de-duplication is done between albums.
            photos.AddRange(LoadDataByAlbum(dataAccess, DorlaNo.Parsers.Photo.AlbumTypeEnum.Normal, DorlaNo.Parsers.Photo.CustomerTypeEnum.Unknown));
            photos.AddRange(LoadDataByAlbum(dataAccess, DorlaNo.Parsers.Photo.AlbumTypeEnum.Photocubes, DorlaNo.Parsers.Photo.CustomerTypeEnum.Unknown));
            photos.AddRange(LoadDataByAlbum(dataAccess, DorlaNo.Parsers.Photo.AlbumTypeEnum.SmartAlbum, DorlaNo.Parsers.Photo.CustomerTypeEnum.Whatsapp));
            return photos;
        }

        private List<IModel> LoadDataByAlbum(DorlaNo.Parsers.Photo.PhotoDataAccess dataAccess, 
            DorlaNo.Parsers.Photo.AlbumTypeEnum albumType, DorlaNo.Parsers.Photo.CustomerTypeEnum customerType)
        {
            List<IModel> list = new List<IModel>();
            DorlaNo.Parsers.Photo.NewPhotoAlbum photoAlbum = null;
            // Normal, Photocubes and Shared match on album type alone, while SmartAlbum also needs
            // the given customer type. Any other album type leaves photoAlbum null and yields an
            // empty list.
            switch (albumType)
            {
                case DorlaNo.Parsers.Photo.AlbumTypeEnum.Normal:
                case DorlaNo.Parsers.Photo.AlbumTypeEnum.Photocubes:
                case DorlaNo.Parsers.Photo.AlbumTypeEnum.Shared:
                    photoAlbum = dataAccess.PhotoAlbumList.FirstOrDefault(p => p.AlbumType == albumType);
                    break;
                case DorlaNo.Parsers.Photo.AlbumTypeEnum.SmartAlbum:
                    photoAlbum = dataAccess.PhotoAlbumList.FirstOrDefault(p => p.AlbumType == albumType && p.CustomerType == customerType);
                    break;
            }
            if(photoAlbum != null)
            {
                var subPhotos = dataAccess.GetPhotoInfoByAlbum(photoAlbum);
                if (subPhotos != null)
                {
                    list.AddRange(subPhotos);
                }
            }
            return list;
        }
    }
}
