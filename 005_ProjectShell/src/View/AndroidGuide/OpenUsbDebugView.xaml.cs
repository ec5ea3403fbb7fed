using Project.Shell.ViewModel.AndroidGuide;
using System.Windows.Controls;
using System.Windows.Input;

namespace Project.Shell.View.AndroidGuide
{
    /// <summary>
    /// Interaction logic for OpenUsbDebugView.xaml
    /// </summary>
    public partial class OpenUsbDebugView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenUsbDebugView" /> class.
        /// </summary>
        public OpenUsbDebugView()
        {
            InitializeComponent();
            // The view model's LoadedCommand finds this view's named parts and sets the first brand.
            Loaded += (sender, e) => (DataContext as OpenUsbDebugViewModel)?.LoadedCommand.Execute(e);
        }


        /// <summary>
        /// Assumes the DataContext is an OpenUsbDebugViewModel; any other context makes the cast
        /// null and the call throws.
        /// </summary>
        private void MouseEnter(object sender, MouseEventArgs e)
        {
            (DataContext as OpenUsbDebugViewModel).MouseEnter(sender);
        }
        private void MouseLeave(object sender, MouseEventArgs e)
        {
            (DataContext as OpenUsbDebugViewModel).MouseLeave(sender);
        }
    }
}
