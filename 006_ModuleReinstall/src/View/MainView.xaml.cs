using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// Navigation bar of the reinstall module and the region its pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            // The navigation bar's view model starts the module's first page once the view is shown.
            Loaded += (sender, e) =>
            {
                if (DataContext is Module.Base.ViewModel.CommonControl.NavigationBarViewModel viewModel)
                {
                    ((System.Windows.Input.ICommand)viewModel.CommandLoaded).Execute(null);
                }
            };
        }
    }
}
