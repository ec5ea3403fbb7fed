namespace CustomControls.Enum
{
    /// <summary>
    /// Where an IPopup with custom placement stands beside its target.
    /// </summary>
    public enum PlacementEnum
    {
        TopCenter
    }
}
