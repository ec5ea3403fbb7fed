using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Window
{
    /// <summary>
    /// Lists the files chosen in one category.
    /// </summary>
    public partial class ImportFilesViewsView : UserControl
    {
        public ImportFilesViewsView()
        {
            InitializeComponent();
        }
    }
}
