using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;

#nullable disable
public class DisplayedGridView : UserControl, IComponentConnector
{
  public static readonly DependencyProperty ItemGridSourceProperty = DependencyProperty.Register(nameof (ItemGridSource), typeof (IEnumerable), typeof (DisplayedGridView), new PropertyMetadata((object) null));
  internal ListView LV;
  private bool _contentLoaded;

  public IEnumerable ItemGridSource
  {
    get => (IEnumerable) this.GetValue(DisplayedGridView.ItemGridSourceProperty);
    set => this.SetValue(DisplayedGridView.ItemGridSourceProperty, (object) value);
  }

  public DisplayedGridView()
  {
    this.InitializeComponent();
    this.SetBinding(DisplayedGridView.ItemGridSourceProperty, "DataItems");
  }

  private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
  {
    this.LV.Height = e.NewSize.Height;
    this.LV.Width = e.NewSize.Width;
  }

  public void UpdateListViewPadding(System.Windows.Thickness thickness)
  {
    this.LV.Padding = thickness;
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public void InitializeComponent()
  {
    if (this._contentLoaded)
      return;
    this._contentLoaded = true;
    Application.LoadComponent((object) this, new Uri("/Module.Base;component/view/commoncontrol/datadisplayed/displayedcategory/displayedgridview.xaml", UriKind.Relative));
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IComponentConnector.Connect(int connectionId, object target)
  {
    switch (connectionId)
    {
      case 1:
        ((FrameworkElement) target).SizeChanged += new SizeChangedEventHandler(this.Grid_SizeChanged);
        break;
      case 2:
        this.LV = (ListView) target;
        break;
      default:
        this._contentLoaded = true;
        break;
    }
  }
}
