using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// The items of the shown category as a list of four columns (name, length, date, size); the
    /// page that holds it sets the column widths.
    /// </summary>
    public partial class DisplayedListView : UserControl
    {
        public DisplayedListView()
        {
            InitializeComponent();
        }
    }
}
