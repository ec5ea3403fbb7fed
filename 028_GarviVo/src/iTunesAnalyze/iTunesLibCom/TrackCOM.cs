namespace iTunesAnalyze.iTunesLibCom
{
    /// <summary>
    /// Stands in for the iTunes COM automation (adding files to the computer's iTunes library).
    /// iTunes is not installed here: it cannot be started, so no file is added.
    /// </summary>
    public class TrackCOM
    {
        public bool IsInitialized { get; private set; }

        public void InitiTunesInstence()
        {
            IsInitialized = false;
        }

        public bool SetiTunesWindowMinmized()
        {
            return IsInitialized;
        }

        public bool AddFileToiTunesLib(string filePath)
        {
            return IsInitialized;
        }
    }
}
