namespace Service.Android.Rom.Model
{
    /// <summary>
    /// The firmware a Samsung phone runs (or a firmware build): model, region (sales code) and
    /// its PDA, CSC and modem versions.
    /// </summary>
    public class SamRomModel
    {
        public string Model { get; set; }
        public string Region { get; set; }
        public string PDAVersion { get; set; }
        public string CSCVersion { get; set; }
        public string MODEMVersion { get; set; }
    }
}
