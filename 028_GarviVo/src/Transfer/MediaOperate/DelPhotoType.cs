namespace GarviVo.Transfer.MediaOperate
{
    /// <summary>
    /// What DeletePhotos removes: whole albums, or photos of one album.
    /// </summary>
    public enum DelPhotoType
    {
        Albums,
        Photos
    }
}
