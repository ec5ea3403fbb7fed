namespace Core.AndroidSupport.Model
{
    public class CreatePhotoAlbumTrack
    {
        public string albumName { get; set; }
    }
}
