/*
 * Adapts an incoming module parameter into a RecoverModuleParameter. When ExtendParameter marks
 * entry from the extract module, Get builds a new quick-recovery parameter from that selection and
 * forwards the module's GoBackEvent to it. Otherwise it returns the same object cast with as,
 * which gives null for any other type. RemoveGoBackEvent removes the hook from whichever parameter
 * was last passed to Get, because each call overwrites _moduleParameter.
 */
using Module.Base.Model.DataDisplayed;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Module.Base.Model.Parameter;
using Module.Recover.Enums;
using System.Collections.Generic;
using System.Text;

namespace Module.Recover.ViewModel.Analysis.Guide
{
    public class RecoverParameterBuilder
    {
        private ModuleParameterBase _moduleParameter;
        private RecoverModuleParameter _recoverModuleParameter;
        public RecoverModuleParameter Get(ModuleParameterBase ModuleParameter)
        {
            _moduleParameter = ModuleParameter;

            if (ModuleParameter.ExtendParameter != null && ModuleParameter.ExtendParameter.IsFromExtractModule)
            {
                _recoverModuleParameter = new RecoverModuleParameter
                {
                    NavigationBarVM = ModuleParameter.NavigationBarVM,
                    IsFromExtractModule = true,
                    FuntionType = FunctionType.Quick
                };

                // Removing the handler before adding it keeps a single subscription, even when Get
                // runs on every page visit with the same parameter.
                ModuleParameter.GoBackEvent -= AttactEventGoBackEvent;
                ModuleParameter.GoBackEvent += AttactEventGoBackEvent;

                var list = ModuleParameter.ExtendParameter?.SelectedCategorys;
                var selectList = new List<DataCategoryBase>();
                list.ForEach(t =>
                {
                    // Only ItemType is carried over; each category is a new object, with its other
                    // state left at construction defaults.
                    selectList.Add(new DataCategoryBase(t.ItemType));
                });
                var sbSelectedCategory = new StringBuilder();
                foreach (var item in selectList)
                {
                    sbSelectedCategory.Append($"{item.CategoryType},");
                }
                // Drops the trailing comma; an empty selection gives an empty string.
                _recoverModuleParameter.TrackingSelectedCategoryString = sbSelectedCategory.Length > 0 ? sbSelectedCategory.ToString().Remove( sbSelectedCategory.Length - 1, 1 ) : string.Empty;

                _recoverModuleParameter.DeviceRecoverParameter = new DeviceRecoverParameter
                {
                    SelectedCategorys = selectList,
                    IsNeedReadData = true
                };
                return _recoverModuleParameter;
            }
            return ModuleParameter as RecoverModuleParameter;

        }

        /// <summary>
        /// Forwards to whichever parameter Get built most recently.
        /// </summary>
        private void AttactEventGoBackEvent()
        {
            _recoverModuleParameter?.OnGoBackEvent();

        }

        public void RemoveGoBackEvent()
        {
            if(_moduleParameter != null)
            {
                _moduleParameter.GoBackEvent -= AttactEventGoBackEvent;
            }
        }

    }
}
