using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Restroe
{
    /// <summary>
    /// Shows a WhatsApp backup's data.
    /// </summary>
    public partial class WhatsAppDataDisplayedView : UserControl
    {
        public WhatsAppDataDisplayedView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
