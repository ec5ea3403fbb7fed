using System.Windows.Controls;

namespace Module.Base.View.DialogWindow.Permission.Android
{
    /// <summary>
    /// Dialog shown by FRPOpenUsbDebugViewModel.
    /// </summary>
    public partial class FRPOpenUsbDebugView : UserControl
    {
        public FRPOpenUsbDebugView()
        {
            InitializeComponent();
        }
    }
}
