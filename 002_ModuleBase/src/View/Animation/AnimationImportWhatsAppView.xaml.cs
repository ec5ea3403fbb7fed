using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Picture shown while WhatsApp data is imported.
    /// </summary>
    public partial class AnimationImportWhatsAppView : UserControl
    {
        public AnimationImportWhatsAppView()
        {
            InitializeComponent();
        }
    }
}
