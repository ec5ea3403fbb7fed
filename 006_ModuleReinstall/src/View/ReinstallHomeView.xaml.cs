using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// Entry page of the reinstall module.
    /// </summary>
    public partial class ReinstallHomeView : UserControl
    {
        public ReinstallHomeView()
        {
            InitializeComponent();
        }
    }
}
