/*
 * Code-behind for a data view that anchors the DevicePanel element to whichever button was
 * clicked, passes the ItemsControl to UITool.Clip whenever its size changes, and forwards
 * search-box edits to the view model's command. IButtonBase_Click saves the clicked button's width
 * in _width, and Bd_Loaded later copies it onto a Border, so a button must be clicked before that
 * Border loads.
 */
using CustomControls.Controls.IElement;
using CustomControls.Controls;
using CustomControls.Enum;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Utilities.WPF.UI;

namespace Module.Base.View.CommonControl.DataDisplayed
{
    /// <summary>
    ///     DataDisplayedView.xaml 的交互逻辑.
    /// </summary>
    public partial class DataDisplayedView : UserControl
    {
        /// <summary>
        /// Holds the width of the last button handled by IButtonBase_Click; it stays 0 until the
        /// first such click.
        /// </summary>
        private double _width;

        public DataDisplayedView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets only the anchor and the custom placement mode, leaving CPPlacement and CPMargin at
        /// whatever they were last set to.
        /// </summary>
        private void ToolButton_Click(object sender, RoutedEventArgs e)
        {
            DevicePanel.PlacementTarget = sender as Button;
            DevicePanel.Placement = PlacementMode.Custom;
        }

        private void ItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UITool.Clip(sender as FrameworkElement, 4);
        }

        /// <summary>
        /// Sets CPPlacement to top-center with a zero margin and records the button's width for
        /// Bd_Loaded.
        /// </summary>
        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            DevicePanel.PlacementTarget = sender as Button;
            DevicePanel.Placement = PlacementMode.Custom;
            DevicePanel.CPPlacement = PlacementEnum.TopCenter;
            DevicePanel.CPMargin = new Thickness(0, 0, 0, 0);
            _width = (sender as Button).ActualWidth;
        }

        private void Bd_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Border).Width = _width;
        }

        /// <summary>
        /// If the DataContext is not a DataDisplayedViewModel, the null-conditional call does
        /// nothing.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)?.SearchTextChangedEvent.Execute(e);
        }
    }
}
