using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog that asks for the phone's screen passcode.
    /// </summary>
    public partial class InputScreenPasscodeView : UserControl
    {
        public InputScreenPasscodeView()
        {
            InitializeComponent();
        }
    }
}
