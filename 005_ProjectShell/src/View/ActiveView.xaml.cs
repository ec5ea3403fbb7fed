namespace Project.Shell.View;

using System.Windows.Controls;

/// <summary>
/// ActiveView.xaml 的交互逻辑
/// </summary>
public partial class ActiveView : UserControl
{
    /// <summary>
    /// The view has no code of its own; it only loads its XAML.
    /// </summary>
    public ActiveView()
    {
        InitializeComponent();
    }
}
