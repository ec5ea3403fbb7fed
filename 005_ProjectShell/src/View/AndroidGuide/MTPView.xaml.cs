namespace Project.Shell.View.AndroidGuide
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MTPView.xaml
    /// </summary>
    public partial class MTPView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MTPView" /> class.
        /// </summary>
        public MTPView()
        {
            this.InitializeComponent();
            // The view model's LoadedCommand fills the pictures once the view is shown.
            Loaded += (sender, e) => (DataContext as Project.Shell.ViewModel.AndroidGuide.MTPViewModel)?.LoadedCommand.Execute(e);
        }


        private void StackPanel_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Copies the panel's measured height onto the control so the host sizes to the
            // content.
            Height = e.NewSize.Height;
        }
    }
}
