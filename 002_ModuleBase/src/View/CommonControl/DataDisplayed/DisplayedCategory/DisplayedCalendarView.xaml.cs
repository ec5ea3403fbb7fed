/*
 * Code-behind for a calendar list that re-sorts LV when SortCB's selection changes, by Title
 * ascending for index 0 and by StartDateTime descending for any other index. A Loaded handler,
 * attached in the constructor, opens and then closes CB's drop-down.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    ///     DisplayedCalendarView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedCalendarView : UserControl
    {
        public DisplayedCalendarView()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The drop-down is opened and closed straight away, and the handler then detaches
            // itself so this runs only on the first load.
            CB.IsDropDownOpen = true;
            CB.IsDropDownOpen = false;

            Loaded -= UserControl_Loaded;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 gives "Title"; any other index, including -1 when nothing is selected, gives
            // "StartDateTime".
            Sort(SortCB.SelectedIndex == 0 ? "Title" : "StartDateTime");
        }

        private void Sort(string name)
        {
            // Selection changes raised before the control has loaded are ignored, so no sort is
            // applied until a change happens after loading.
            if (!IsLoaded) return;
            // Clearing first keeps exactly one sort key active.
            LV.Items.SortDescriptions.Clear();
            var description = new SortDescription { PropertyName = name };
            if (name == "Title")
                description.Direction = ListSortDirection.Ascending;
            else
                description.Direction = ListSortDirection.Descending;
            LV.Items.SortDescriptions.Add(description);
        }
    }
}
