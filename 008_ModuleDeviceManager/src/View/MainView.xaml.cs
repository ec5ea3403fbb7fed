using Module.Base.ViewModel.CommonControl;
using System.Windows;
using System.Windows.Controls;

namespace Module.DeviceManager.View
{
    /// <summary>
    /// The data manager module's frame: the navigation bar, the function tabs and the region each
    /// tool's pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            Loaded += MainView_Loaded;
        }

        /// <summary>
        /// Once shown, the frame's view model opens the function tabs in its region.
        /// </summary>
        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as NavigationBarViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
