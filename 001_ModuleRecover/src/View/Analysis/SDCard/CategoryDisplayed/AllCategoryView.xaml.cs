using System.Windows.Controls;

namespace Module.Recover.View.Analysis.SDCard.CategoryDisplayed
{
    /// <summary>
    /// SD card recovery: every item found.
    /// </summary>
    public partial class AllCategoryView : UserControl
    {
        public AllCategoryView()
        {
            InitializeComponent();
        }
    }
}
