/*
 * Code-behind for the WhatsApp manager home page that only loads its XAML; the container pairs it
 * with WhatsAppManagerHomeViewModel.
 */
using Module.DeviceManager.ViewModel.WhatsAppManager;
using System.Windows;
using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    /// <summary>
    /// WhatsAppManagerHomeView.xaml 的交互逻辑
    /// </summary>
    public partial class WhatsAppManagerHomeView : UserControl
    {
        public WhatsAppManagerHomeView()
        {
            InitializeComponent();
        }
    }
}
