using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Shows the phone's data by category.
    /// </summary>
    public partial class DisplayedView : UserControl
    {
        public DisplayedView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
