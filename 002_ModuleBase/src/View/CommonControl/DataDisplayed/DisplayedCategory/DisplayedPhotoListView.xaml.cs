/*
 * Code-behind for a photo list that exposes an ItemListSource dependency property and binds it, in
 * code, to the DataItems property of its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Prism.Events;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedPhotoListView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedPhotoListView : UserControl
    {
        // Using a DependencyProperty as the backing store for ItemListSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemListSourceProperty = DependencyProperty.Register(
            "ItemListSource", typeof(System.Collections.IEnumerable), typeof(DisplayedPhotoListView)
            );

        public System.Collections.IEnumerable ItemListSource
        {
            get => (System.Collections.IEnumerable)GetValue(ItemListSourceProperty);
            set => SetValue(ItemListSourceProperty, value);
        }

        public DisplayedPhotoListView()
        {
            InitializeComponent();
            // The path is resolved against the DataContext, so ItemListSource stays null, its
            // registered default, until a DataContext with DataItems is present.
            SetBinding(ItemListSourceProperty, "DataItems");
        }
    }
}
