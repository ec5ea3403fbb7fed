using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a finished transfer to the computer.
    /// </summary>
    public partial class AnimationComputerFinishedSuccessView : UserControl
    {
        public AnimationComputerFinishedSuccessView()
        {
            InitializeComponent();
        }
    }
}
