/*
 * Code-behind for a call-log list that re-sorts LV by PhoneNumber whenever SortCB raises the
 * handler.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    ///     DisplayedCallLogView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedCallLogView : UserControl
    {
        public DisplayedCallLogView()
        {
            InitializeComponent();
        }

        private void Sort()
        {
            // Unlike the other lists, this sort has no IsLoaded check.
            LV.Items.SortDescriptions.Clear();
            var description = new SortDescription { PropertyName = "PhoneNumber" };
            // A checked SortCB gives ascending order, an unchecked one descending; because the
            // value is read through .Value, IsChecked must hold true or false here.
            description.Direction = SortCB.IsChecked.Value
                ? ListSortDirection.Ascending
                : ListSortDirection.Descending;
            LV.Items.SortDescriptions.Add(description);
        }

        private void ComboBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Sort();
        }
    }
}
