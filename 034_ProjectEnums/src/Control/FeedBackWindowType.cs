namespace Project.Enums.Control
{
    /// <summary>
    /// Which form the feedback window opens in.
    /// </summary>
    public enum FeedBackWindowType
    {
        Normal,
        EmergencyAssistance,
        FBWT_Failed,
        RepairDetect
    }
}
