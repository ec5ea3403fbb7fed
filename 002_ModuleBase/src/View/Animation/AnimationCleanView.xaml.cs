/*
 * Code-behind whose constructor only loads the control's XAML and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>Logica di interazione per AnimationCleanView.xaml</summary>
    public partial class AnimationCleanView : UserControl
    {
        public AnimationCleanView()
        {
            InitializeComponent();
        }
    }
}
