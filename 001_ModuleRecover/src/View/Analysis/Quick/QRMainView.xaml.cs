using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Quick
{
    /// <summary>
    /// Quick recovery: the data kinds to look for.
    /// </summary>
    public partial class QRMainView : UserControl
    {
        public QRMainView()
        {
            InitializeComponent();
        }
    }
}
