/*
 * Code-behind that gives the Books list a fixed ascending sort by BookTypeString as soon as the
 * XAML has been built.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    ///     DisplayedDataBooksView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedDataBooksView : UserControl
    {
        public DisplayedDataBooksView()
        {
            InitializeComponent();
            Sort();
        }

        /// <summary>
        /// This runs only from the constructor and adds its key without clearing, so it is the only
        /// sort rule set here.
        /// </summary>
        private void Sort()
        {
            var description = new SortDescription { PropertyName = "BookTypeString" };
            description.Direction = ListSortDirection.Ascending;
            Books.Items.SortDescriptions.Add(description);
        }
    }
}
