/*
 * Code-behind for a list view that forwards double-clicks to the data context's double-click
 * command, and applies a 20-unit left and right padding once the view is built.
 */
using Module.Base.Enums;
using Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;
using System.Windows;
using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// DisplayedFilesDataView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedFilesDataView : UserControl
    {
        public DisplayedFilesDataView()
        {
            InitializeComponent();
            GV.UpdateListViewPadding(new Thickness(20, 0, 20, 0));
        }

        /// <summary>
        /// Does nothing unless the DataContext is a DataDisplayedViewModel, and passes the raw
        /// mouse event args as the command parameter.
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.CommandDoubleClick.Execute(e);
        }
    }
}
