/*
 * A category node in the import list that shows count and size text, carries delete and view
 * commands, and works out its own check state from its children.
 */
using System.Linq;
using Module.Base.Model.DataDisplayed;
using Prism.Commands;
using Project.Enums.Data;

namespace Module.DeviceManager.Model
{
    internal class ImportItemCategory : DataCategoryBase
    {
        /// <summary>
        /// Typed as object, so any count value can be bound; the setter raises change notification
        /// through SetProperty.
        /// </summary>
        private object countString;

        private string sizeString;

        public object CountString
        {
            get { return countString; }
            set { SetProperty(ref countString, value, nameof(CountString)); }
        }

        public string SizeString
        {
            get { return sizeString; }
            set { SetProperty(ref sizeString, value, nameof(SizeString)); }
        }

        public DelegateCommand<object> CommandDelete { get; set; }

        public DelegateCommand<object> CommandView { get; set; }

        public ImportItemCategory(DataCategory category) : base(category, false, false)
        {
        }

        /// <summary>
        /// 根据子项的选中状态更新当前分类的选中状态
        /// </summary>
        public void CheckStatusOfIsChecked()
        {
            // Example with 3 children: 3 checked gives true, 1 or 2 gives null (partly checked),
            // and 0 gives false. With no children at all, 0 equals Count, so the category becomes
            // checked.
            bool? isChecked = false;
            int checkedCount = Child.ToList().FindAll(p => p.IsChecked == true).Count;
            if (checkedCount == Child.Count)
            {
                isChecked = true;
            }
            else if (checkedCount > 0)
            {
                isChecked = null;
            }
            SetChecked(isChecked, false, false, false);
        }
    }
}
