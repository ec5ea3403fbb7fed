/*
 * Code-behind for a user control listing devices; it only loads its XAML layout.
 */
namespace Module.Extract.View.GoogleBackup.AndroidBackup
{
    using System.Windows.Controls;

    public partial class DeviceListView : UserControl
    {
        #region Construct
        public DeviceListView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
