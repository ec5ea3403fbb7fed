/*
 * Code-behind for a guide step view; all of its content comes from the XAML.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.Guide.Step
{
    /// <summary>
    /// GuideStepView.xaml 的交互逻辑
    /// </summary>
    public partial class GuideStepView : UserControl
    {
        public GuideStepView()
        {
            InitializeComponent();
        }
    }
}
