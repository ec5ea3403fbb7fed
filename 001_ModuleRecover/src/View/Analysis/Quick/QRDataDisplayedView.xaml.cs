using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Quick
{
    /// <summary>
    /// Quick and deep recovery: the data read from the phone, to pick what to recover.
    /// </summary>
    public partial class QRDataDisplayedView : UserControl
    {
        public QRDataDisplayedView()
        {
            InitializeComponent();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
