using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// The SIM card's contacts, to check and send to the computer.
    /// </summary>
    public partial class SIMDataDisplayedView : UserControl
    {
        public SIMDataDisplayedView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
