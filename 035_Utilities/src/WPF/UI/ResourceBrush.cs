namespace Utilities.WPF.UI
{
    /// <summary>
    /// Brushes of the theme that callers look up by enum; each stands for the resource key with an
    /// underscore before each word (BrushForegroundExplian is "Brush_Foreground_Explian").
    /// </summary>
    public enum ResourceBrush
    {
        BrushForegroundExplian,
        BrushForegroundNormal
    }
}
