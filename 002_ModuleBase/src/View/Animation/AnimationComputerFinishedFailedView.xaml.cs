using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a failed transfer to the computer.
    /// </summary>
    public partial class AnimationComputerFinishedFailedView : UserControl
    {
        public AnimationComputerFinishedFailedView()
        {
            InitializeComponent();
        }
    }
}
