using Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;
using Project.Enums.Control;
using System.Windows;
using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Window
{
    /// <summary>
    /// FilesItemManageView.xaml 的交互逻辑
    /// </summary>
    public partial class FilesItemManageView : UserControl
    {
        public FilesItemManageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control's own Height follows the stack panel, so the panel sizes to its content and
        /// each change in the panel's size changes the control's height.
        /// </summary>
        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Height = e.NewSize.Height;
        }

        /// <summary>
        /// The view model selects the name part once the box is shown, and cleans each edit.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModel.DeviceManager.Window.FilesItemManageViewModel)?.TBLoadedEvent.Execute(e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModel.DeviceManager.Window.FilesItemManageViewModel)?.NameChangedEvent.Execute(e);
        }
    }
}
