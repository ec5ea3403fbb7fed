using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    /// <summary>
    /// Dialog: the memory card is not supported.
    /// </summary>
    public partial class SDCardNotSupportView : UserControl
    {
        public SDCardNotSupportView()
        {
            InitializeComponent();
        }
    }
}
