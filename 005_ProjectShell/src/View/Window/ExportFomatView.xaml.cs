/*
 * Loads its XAML content and, when a combo box loads, opens and closes its drop-down once.
 */
namespace Project.Shell.View.Window
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ExportFomatView : UserControl
    {
        public ExportFomatView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting IsDropDownOpen to true and then false in one handler leaves the list closed when
        /// loading ends.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ((ComboBox) sender).IsDropDownOpen = true;
            ((ComboBox) sender).IsDropDownOpen = false;
        }
    }
}
