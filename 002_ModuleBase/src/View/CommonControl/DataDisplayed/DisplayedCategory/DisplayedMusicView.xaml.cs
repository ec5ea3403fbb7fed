using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;

#nullable disable
public class DisplayedMusicView : UserControl, IComponentConnector
{
  internal ListView LVMusic;
  private bool _contentLoaded;

  public DisplayedMusicView() => this.InitializeComponent();

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public void InitializeComponent()
  {
    if (this._contentLoaded)
      return;
    this._contentLoaded = true;
    Application.LoadComponent((object) this, new Uri("/Module.Base;component/view/commoncontrol/datadisplayed/displayedcategory/displayedmusicview.xaml", UriKind.Relative));
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IComponentConnector.Connect(int connectionId, object target)
  {
    if (connectionId == 1)
      this.LVMusic = (ListView) target;
    else
      this._contentLoaded = true;
  }
}
