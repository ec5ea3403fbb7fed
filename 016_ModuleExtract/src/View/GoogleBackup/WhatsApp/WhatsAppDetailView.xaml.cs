using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup.WhatsApp
{
    /// <summary>
    /// A WhatsApp backup's media, calls and chats, to check and send to the computer or a phone.
    /// </summary>
    public partial class WhatsAppDetailView : UserControl
    {
        public WhatsAppDetailView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
