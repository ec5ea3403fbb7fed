namespace Core.Samsung.Enums
{
    /// <summary>
    /// Reasons given to ErrorEvent subscribers.
    /// </summary>
    public enum RomGetError
    {
        /// <summary>
        /// No firmware matched the requested base version.
        /// </summary>
        matchError,
        downloadError,
        // Names the pages use for matchError.
        NoFound = matchError,
        Nomal = matchError
    }
}
