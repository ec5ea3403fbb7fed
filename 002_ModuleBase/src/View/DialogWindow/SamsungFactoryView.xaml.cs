using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for SamsungFactoryView.xaml
    /// </summary>
    public partial class SamsungFactoryView : UserControl
    {
        public SamsungFactoryView()
        {
            // Must run first: it builds the XAML tree and named fields.
            InitializeComponent();
        }
    }
}
