/*
 * Sets the hosting window's border thickness to zero once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Project.Shell.View.Activity
{
    /// <summary>
    /// Interaction logic for ActivityView.xaml
    /// </summary>
    public partial class ActivityView : UserControl
    {
        /// <summary>
        /// ActivityView
        /// </summary>
        public ActivityView()
        {
            InitializeComponent();
            // The window is looked up on Loaded, because GetWindow only finds it once the control
            // is in a window's tree.
            this.Loaded += ActivityView_Loaded;
        }

        private void ActivityView_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).BorderThickness = new Thickness(0);
        }
    }
}
