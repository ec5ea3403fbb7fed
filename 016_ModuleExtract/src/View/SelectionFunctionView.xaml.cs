using System.Windows.Controls;

namespace Module.Extract.View
{
    /// <summary>
    /// The three extract functions and the region the chosen one is shown in.
    /// </summary>
    public partial class SelectionFunctionView : UserControl
    {
        public SelectionFunctionView()
        {
            InitializeComponent();
        }
    }
}
