using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a finished transfer.
    /// </summary>
    public partial class AnimationFinishedSuccessView : UserControl
    {
        public AnimationFinishedSuccessView()
        {
            InitializeComponent();
        }
    }
}
