using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: the start page.
    /// </summary>
    public partial class WRMainView : UserControl
    {
        public WRMainView()
        {
            InitializeComponent();
        }
    }
}
