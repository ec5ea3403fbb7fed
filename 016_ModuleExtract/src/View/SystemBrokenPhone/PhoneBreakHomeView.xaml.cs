using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// The data types to take from a phone whose system is broken.
    /// </summary>
    public partial class PhoneBreakHomeView : UserControl
    {
        public PhoneBreakHomeView()
        {
            InitializeComponent();
        }
    }
}
