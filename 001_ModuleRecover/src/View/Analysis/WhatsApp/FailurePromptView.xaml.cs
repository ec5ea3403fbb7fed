using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: importing the phone's data failed.
    /// </summary>
    public partial class FailurePromptView : UserControl
    {
        public FailurePromptView()
        {
            InitializeComponent();
        }
    }
}
