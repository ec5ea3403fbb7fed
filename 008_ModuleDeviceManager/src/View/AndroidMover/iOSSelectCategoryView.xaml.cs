using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Selects the source iPhone's data to move.
    /// </summary>
    public partial class iOSSelectCategoryView : UserControl
    {
        public iOSSelectCategoryView()
        {
            InitializeComponent();
        }
    }
}
