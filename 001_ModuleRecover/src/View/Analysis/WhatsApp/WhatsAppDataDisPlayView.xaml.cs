using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: the chats, calls and media read from the copied data.
    /// </summary>
    public partial class WhatsAppDataDisPlayView : UserControl
    {
        public WhatsAppDataDisPlayView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
