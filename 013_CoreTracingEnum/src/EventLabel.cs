namespace Core.Tracing.Enum
{
    /// <summary>
    /// Label texts sent with an event.
    /// </summary>
    public static class EventLabel
    {
        public const string Success = "Success";
    }
}
