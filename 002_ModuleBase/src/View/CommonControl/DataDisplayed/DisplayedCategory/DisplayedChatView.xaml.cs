/*
 * Code-behind for a chat list that re-sorts LV when CB's selection changes, using Title for index
 * 0 and ChatDateTime for any other index.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedChatView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedChatView : UserControl
    {
        public DisplayedChatView()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Sort(CB.SelectedIndex == 0 ? "Title" : "ChatDateTime");
        }

        private void Sort(string name)
        {
            // Changes raised before the control has loaded are ignored.
            if (!IsLoaded)
                return;
            LV.Items.SortDescriptions.Clear();
            var description = new SortDescription { PropertyName = name };
            // Both keys sort descending, so titles run from Z to A and the newest chats come
            // first.
            description.Direction = ListSortDirection.Descending;
            LV.Items.SortDescriptions.Add(description);
        }
    }
}
