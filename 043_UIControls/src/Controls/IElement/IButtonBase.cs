using System.Windows.Controls;

namespace CustomControls.Controls.IElement
{
    /// <summary>
    /// The program's button.
    /// </summary>
    public class IButtonBase : Button
    {
    }
}
