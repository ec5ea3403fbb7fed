namespace GarviVo.Transfer.Entity
{
    /// <summary>
    /// A file chosen for import to the device, with the media kind it is imported as.
    /// </summary>
    public class TrackImportEntity
    {
        public string FilePath { get; set; } = "";

        public int MediaTypeInt { get; set; }

        public bool IsVideo { get; set; }
    }
}
