/*
 * Exposes a bindable collection of data items on a module view model, assignable only from inside
 * the class.
 */
using System.Collections.ObjectModel;
using Module.Base.ViewModel.Module;
using Module.Base.Model.DataDisplayed;

namespace Module.Recover.ViewModel.Analysis.SDCard.CategoryDisplayed
{
    public class AllCategoryViewModel : ModuleBase
    {
        #region Properties

        public ObservableCollection<DataItemBase> DataItems { get; private set; }

        #endregion
    }
}
