using System.Windows.Controls;

namespace CustomControls.Controls.IElement
{
    /// <summary>
    /// The program's text box.
    /// </summary>
    public class ITextBoxBase : TextBox
    {
    }
}
