using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog to choose the kind of phone (Android or iPhone).
    /// </summary>
    public partial class SelectDeviceTypeView : UserControl
    {
        public SelectDeviceTypeView()
        {
            InitializeComponent();
        }
    }
}
