using System.Windows.Controls;

namespace Module.Base.Activity.View.FeatureDisplay
{
    /// <summary>
    /// Every tool with its state, in the limit window (its data context is that window's view model).
    /// </summary>
    public partial class AllFeatureView : UserControl
    {
        public AllFeatureView()
        {
            InitializeComponent();
        }
    }
}
