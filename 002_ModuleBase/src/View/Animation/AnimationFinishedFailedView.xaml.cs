using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a failed transfer.
    /// </summary>
    public partial class AnimationFinishedFailedView : UserControl
    {
        public AnimationFinishedFailedView()
        {
            InitializeComponent();
        }
    }
}
