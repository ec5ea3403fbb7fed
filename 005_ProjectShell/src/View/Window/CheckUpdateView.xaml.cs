/*
 * Loads its XAML-defined content and adds no behavior of its own.
 */
namespace Project.Shell.View.Window
{
    using System.Windows.Controls;

    public partial class CheckUpdateView : UserControl
    {
        public CheckUpdateView()
        {
            this.InitializeComponent();
        }
    }
}
