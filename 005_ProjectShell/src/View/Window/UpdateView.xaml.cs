using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The update dialog: downloads the new version and starts its installer (UpdateViewModel).
    /// </summary>
    public partial class UpdateView : UserControl
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
