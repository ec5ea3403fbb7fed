using Module.Base.ViewModel.CommonControl;
using System.Windows;
using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// The clean module's frame: the navigation bar and the region its pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once shown, the frame's view model opens the first page in its region.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as NavigationBarViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
