/*
 * Code-behind for a user control listing data entries; it only loads its declared XAML layout.
 */
namespace Module.Extract.View.GoogleBackup.WhatsApp
{
    using System.Windows.Controls;

    public partial class WhatsAppDataListView : UserControl
    {
        #region Construct
        public WhatsAppDataListView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
