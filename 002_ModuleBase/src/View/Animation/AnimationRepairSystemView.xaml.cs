using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Picture shown while the system is repaired.
    /// </summary>
    public partial class AnimationRepairSystemView : UserControl
    {
        public AnimationRepairSystemView()
        {
            InitializeComponent();
        }
    }
}
