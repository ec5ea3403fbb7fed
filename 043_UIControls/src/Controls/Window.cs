using System.Windows;

namespace CustomControls.Controls
{
    /// <summary>
    /// The program's window: the main window (MainWindow) and the window the dialogs are hosted in (WindowBase).
    /// </summary>
    public class Window : System.Windows.Window
    {
    }
}
