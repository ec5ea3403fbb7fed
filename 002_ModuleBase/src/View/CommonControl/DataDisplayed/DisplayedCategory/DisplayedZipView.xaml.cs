/*
 * Code-behind for the ZIP list; its constructor only loads the XAML and adds nothing else.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// 类名：ZIP列表
    /// <para> 功能描述：UserControl</para> 
    /// </summary>
    public partial class DisplayedZipView : UserControl
    {
        public DisplayedZipView()
        {
            InitializeComponent();
        }
    }
}
