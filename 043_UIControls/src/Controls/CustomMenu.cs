using System.Windows.Controls;

namespace CustomControls.Controls
{
    /// <summary>
    /// The main window's menu, opened from its menu button.
    /// </summary>
    public class CustomMenu : ContextMenu
    {
    }
}
