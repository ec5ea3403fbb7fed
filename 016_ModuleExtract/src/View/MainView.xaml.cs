using System.Windows.Controls;

namespace Module.Extract.View
{
    /// <summary>
    /// Navigation bar of the extract module and the region its pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            // The navigation bar's view model shows the function choice once the view is shown.
            Loaded += (sender, e) => (DataContext as Module.Base.ViewModel.CommonControl.NavigationBarViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
