/*
 * Code-behind for a confirmation dialog user control that resizes its own height whenever the
 * stack panel wired to its SizeChanged event in the XAML changes size.
 */
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for ConfirmationView.xaml
    /// </summary>
    public partial class ConfirmationView : UserControl
    {
        public ConfirmationView()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The total adds the panel's new height, BPanel's height and the three margins, so 100
            // + 40 + 10 + 5 + 5 gives 160.
            Height = e.NewSize.Height + BPanel.ActualHeight
                + BPanel.Margin.Bottom + Dpanel.Margin.Top
                + Dpanel.Margin.Bottom;
        }
    }
}
