using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup
{
    /// <summary>
    /// After call logs went to a phone: the phone's default call app has to be set for them to show.
    /// </summary>
    public partial class DefaultCallAppView : UserControl
    {
        public DefaultCallAppView()
        {
            InitializeComponent();
        }
    }
}
