using System.Windows.Controls;

namespace Module.Recover.View.Complete
{
    /// <summary>
    /// The page that tells how the transfer ended.
    /// </summary>
    public partial class RecoverCompleteView : UserControl
    {
        public RecoverCompleteView()
        {
            InitializeComponent();
        }
    }
}
