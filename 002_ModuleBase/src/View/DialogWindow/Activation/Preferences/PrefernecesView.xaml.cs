/*
 * Code-behind for the preferences view. It only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow.Activation.Preferences
{
    /// <summary>
    /// PrefernecesView.xaml 的交互逻辑
    /// </summary>
    public partial class PrefernecesView : UserControl
    {
        public PrefernecesView()
        {
            InitializeComponent();
        }
    }
}
