using CustomControls.Controls.IElement;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;

#nullable disable
public class DisplayedContactView : UserControl, IComponentConnector, IStyleConnector
{
  internal CheckBox CB;
  internal ListView LV;
  internal TextBlock nick;
  internal TextBlock tb_note;
  internal ScrollViewer EditContactScrollViewer;
  internal StackPanel EditContactContainerStackPanel;
  internal ItemsControl PhoneList;
  internal ItemsControl EmailList;
  internal ItemsControl WebList;
  internal ItemsControl AddressList;
  internal ItemsControl DateList;
  internal ItemsControl ImsList;
  private bool _contentLoaded;

  public DisplayedContactView() => this.InitializeComponent();

  private void CheckBox_Click(object sender, RoutedEventArgs e) => this.Sort();

  private void UserControl_Unloaded(object sender, RoutedEventArgs e)
  {
    this.LV.Items.SortDescriptions.Clear();
  }

  private void UserControl_Loaded(object sender, RoutedEventArgs e)
  {
  }

  private void Sort()
  {
    this.LV.Items.SortDescriptions.Clear();
    SortDescription sortDescription = new SortDescription()
    {
      PropertyName = "FullName"
    };
    sortDescription.Direction = this.CB.IsChecked.Value ? ListSortDirection.Ascending : ListSortDirection.Descending;
    this.LV.Items.SortDescriptions.Add(sortDescription);
  }

  private void AddSingleData_Click(object sender, RoutedEventArgs e)
  {
    if (!(sender is IButtonBase))
      return;
    IButtonBase iButtonBase = sender as IButtonBase;
    if (((FrameworkElement) iButtonBase).Tag == null)
      return;
    string add_type = ((FrameworkElement) iButtonBase).Tag.ToString();
    DataContact detailDataInfo = new DataContact();
    DisplayedContactViewModel dataContext = (DisplayedContactViewModel) ((FrameworkElement) iButtonBase).DataContext;
      switch (add_type)
      {
          case "PhoneNumber":
              this.PhoneList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).PhoneNumber.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_4")
              });
              break;
          case "EmailAddresses":
              this.EmailList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).Email.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_5")
              });
              break;
          case "Urls":
              this.WebList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).WebSite.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_14")
              });
              break;
          case "StreetAddress":
              this.AddressList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).postalAddress.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_5")
              });
              break;
          case "InstantMessage":
              this.ImsList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).ImData.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_28")
              });
              break;
          case "DateTime":
              this.DateList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).EventData.Add(new ValueModel()
              {
                  Lable = Resource.Utilities.ResourceManager.GetResourceValue("contact_id_38")
              });
              break;
      }
  }

  private void DeleteDetailData_Click(object sender, RoutedEventArgs e)
  {
    if (!(sender is IButtonBase))
      return;
    IButtonBase iButtonBase = sender as IButtonBase;
    if (((FrameworkElement) iButtonBase).Tag == null)
      return;
    string tag = ((FrameworkElement) iButtonBase).Tag.ToString();
    DisplayedContactViewModel dataContext = this.DataContext as DisplayedContactViewModel;
    ValueModel valueModel = ((FrameworkElement) iButtonBase).DataContext as ValueModel;
      switch (tag)
      {
          case "PhoneNumber":
              this.PhoneList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).PhoneNumber.Remove(valueModel);
              break;
          case "EmailAddresses":
              this.EmailList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).Email.Remove(valueModel);
              break;
          case "Urls":
              this.WebList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).WebSite.Remove(valueModel);
              break;
          case "StreetAddress":
              this.AddressList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).postalAddress.Remove(valueModel);
              break;
          case "InstantMessage":
              this.ImsList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).ImData.Remove(valueModel);
              break;
          case "DateTime":
              this.DateList.Visibility = Visibility.Visible;
              ((DataContact) dataContext.SelectedItem).EventData.Remove(valueModel);
              break;
      }
  }

  private void ItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
  {
    if (!(sender is ItemsControl))
      return;
    ItemsControl itemsControl = sender as ItemsControl;
    if (itemsControl.Items != null && itemsControl.Items.Count > 0)
      itemsControl.Visibility = Visibility.Visible;
    else
      itemsControl.Visibility = Visibility.Visible;
  }

  private void MenuItem_Click(object sender, RoutedEventArgs e)
  {
    MenuItem menuItem = sender as MenuItem;
    ValueModel dataContext = menuItem.DataContext as ValueModel;
    if (dataContext == null)
      return;
    dataContext.Lable = menuItem.Header.ToString();
  }

  private void BorderShowMenu_Click(object sender, MouseButtonEventArgs e)
  {
    DockPanel dockPanel = sender as DockPanel;
    if (dockPanel.ContextMenu == null)
      return;
    dockPanel.ContextMenu.PlacementTarget = (UIElement) dockPanel;
    dockPanel.ContextMenu.Placement = PlacementMode.Bottom;
    dockPanel.ContextMenu.IsOpen = true;
  }

  private void Name_TextChanged(object sender, TextChangedEventArgs e)
  {
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public void InitializeComponent()
  {
    if (this._contentLoaded)
      return;
    this._contentLoaded = true;
    Application.LoadComponent((object) this, new Uri("/Module.Base;component/view/commoncontrol/datadisplayed/displayedcategory/displayedcontactview.xaml", UriKind.Relative));
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IComponentConnector.Connect(int connectionId, object target)
  {
    switch (connectionId)
    {
      case 1:
        ((FrameworkElement) target).Unloaded += new RoutedEventHandler(this.UserControl_Unloaded);
        ((FrameworkElement) target).Loaded += new RoutedEventHandler(this.UserControl_Loaded);
        break;
      case 2:
        this.CB = (CheckBox) target;
        this.CB.Click += new RoutedEventHandler(this.CheckBox_Click);
        break;
      case 3:
        this.LV = (ListView) target;
        break;
      case 4:
        this.nick = (TextBlock) target;
        break;
      case 5:
        this.tb_note = (TextBlock) target;
        break;
      case 6:
        this.EditContactScrollViewer = (ScrollViewer) target;
        break;
      case 7:
        this.EditContactContainerStackPanel = (StackPanel) target;
        break;
      case 8:
        this.PhoneList = (ItemsControl) target;
        this.PhoneList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 21:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      case 22:
        this.EmailList = (ItemsControl) target;
        this.EmailList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 29:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      case 30:
        this.WebList = (ItemsControl) target;
        this.WebList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 38:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      case 39:
        this.AddressList = (ItemsControl) target;
        this.AddressList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 45:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      case 46:
        this.DateList = (ItemsControl) target;
        this.DateList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 52:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      case 53:
        this.ImsList = (ItemsControl) target;
        this.ImsList.SizeChanged += new SizeChangedEventHandler(this.ItemsControl_SizeChanged);
        break;
      case 67:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.AddSingleData_Click);
        break;
      default:
        this._contentLoaded = true;
        break;
    }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IStyleConnector.Connect(int connectionId, object target)
  {
    switch (connectionId)
    {
      case 9:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 10:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 11:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 12:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 13:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 14:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 15:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 16:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 17:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 18:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 19:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 20:
        ((System.Windows.Controls.Primitives.TextBoxBase)target).TextChanged += new TextChangedEventHandler(this.Name_TextChanged);
        break;
      case 23:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 24:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 25:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 26:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 27:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 28:
        ((System.Windows.Controls.Primitives.TextBoxBase)target).TextChanged += new TextChangedEventHandler(this.Name_TextChanged);
        break;
      case 31:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 32:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 33:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 34:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 35:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 36:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 37:
        ((System.Windows.Controls.Primitives.TextBoxBase)target).TextChanged += new TextChangedEventHandler(this.Name_TextChanged);
        break;
      case 40:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 41:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 42:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 43:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 44:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 47:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 48:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 49:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 50:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 51:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 54:
        ((ButtonBase)target).Click += new RoutedEventHandler(this.DeleteDetailData_Click);
        break;
      case 55:
        ((UIElement) target).MouseLeftButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        ((UIElement) target).MouseRightButtonUp += new MouseButtonEventHandler(this.BorderShowMenu_Click);
        break;
      case 56:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 57:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 58:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 59:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 60:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 61:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 62:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 63:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 64:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 65:
        ((MenuItem) target).Click += new RoutedEventHandler(this.MenuItem_Click);
        break;
      case 66:
        ((System.Windows.Controls.Primitives.TextBoxBase)target).TextChanged += new TextChangedEventHandler(this.Name_TextChanged);
        break;
    }
  }
}
