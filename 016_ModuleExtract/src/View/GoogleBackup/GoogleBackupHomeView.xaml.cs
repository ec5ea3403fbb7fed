/*
 * Code-behind for a user control serving as a home view; it only loads its XAML layout.
 */
namespace Module.Extract.View.GoogleBackup
{
    using System.Windows.Controls;

    public partial class GoogleBackupHomeView : UserControl
    {
        #region Construct
        public GoogleBackupHomeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
