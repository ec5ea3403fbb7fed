/*
 * Code-behind for a user control with a login view; it only loads its XAML layout.
 */
namespace Module.Extract.View.GoogleBackup
{
    using System.Windows.Controls;

    public partial class GoogleAccountLoginView : UserControl
    {
        #region Construct
        public GoogleAccountLoginView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
