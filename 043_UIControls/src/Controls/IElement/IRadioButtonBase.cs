using System.Windows.Controls;

namespace CustomControls.Controls.IElement
{
    /// <summary>
    /// The program's radio button.
    /// </summary>
    public class IRadioButtonBase : RadioButton
    {
    }
}
