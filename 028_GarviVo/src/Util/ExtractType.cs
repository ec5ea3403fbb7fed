namespace GarviVo.Util
{
    /// <summary>
    /// Which device database ExtractDeviceDBFiles copies to the computer.
    /// </summary>
    public enum ExtractType
    {
        MediaLibrary,
        PhotoData,
        Books,
        iTunesCDB
    }
}
