using System.Windows.Controls;

namespace Module.FeedBack.Views
{
    /// <summary>
    /// Self-service help dialog.
    /// </summary>
    public partial class SelfServiceView : UserControl
    {
        public SelfServiceView()
        {
            InitializeComponent();
        }
    }
}
