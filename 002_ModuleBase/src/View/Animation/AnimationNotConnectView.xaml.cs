using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Picture shown while no phone is connected.
    /// </summary>
    public partial class AnimationNotConnectView : UserControl
    {
        public AnimationNotConnectView()
        {
            InitializeComponent();
        }
    }
}
