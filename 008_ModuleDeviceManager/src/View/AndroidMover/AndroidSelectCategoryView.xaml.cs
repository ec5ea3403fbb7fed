using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Selects the source Android phone's data to move.
    /// </summary>
    public partial class AndroidSelectCategoryView : UserControl
    {
        public AndroidSelectCategoryView()
        {
            InitializeComponent();
        }
    }
}
