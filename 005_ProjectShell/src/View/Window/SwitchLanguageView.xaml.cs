using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The language dialog: the languages of the program, the chosen one saved and applied (SwitchLanguageViewModel).
    /// </summary>
    public partial class SwitchLanguageView : UserControl
    {
        public SwitchLanguageView()
        {
            InitializeComponent();
        }
    }
}
