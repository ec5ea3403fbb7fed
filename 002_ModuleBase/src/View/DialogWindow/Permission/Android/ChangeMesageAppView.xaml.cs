/*
 * Code-behind for a dialog user control that keeps its height equal to a stack panel's height.
 */
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow.Permission.Android
{
    /// <summary>
    /// Interaction logic for ChangeMesageAppView.xaml
    /// </summary>
    public partial class ChangeMesageAppView : UserControl
    {
        public ChangeMesageAppView()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender
                                            , System.Windows.SizeChangedEventArgs e)
        {
            // Copies the panel's new height with no margins added, so a panel growing to 200 sets
            // this control to 200.
            Height = e.NewSize.Height;
        }
    }
}
