using Module.Base.ViewModel.CommonControl;
using System.Windows;
using System.Windows.Controls;

namespace Module.Recover
{
    /// <summary>
    /// The recover module's frame: the navigation bar, the region of the job tabs and the region
    /// the job's pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once shown, the frame's view model opens the job tabs in their region.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as NavigationBarViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
