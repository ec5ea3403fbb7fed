using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a stopped transfer.
    /// </summary>
    public partial class AnimationFinshedCanceledView : UserControl
    {
        public AnimationFinshedCanceledView()
        {
            InitializeComponent();
        }
    }
}
