/*
 * Data item for one Wi-Fi entry in a searchable data tree, showing either the real password or a
 * mask. The Password getter decides which on every read, based on IsShowRealPassword. Search keeps
 * matching children, and children whose own descendants match. Selection returns the wrapped
 * OriginalData when the item is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataWiFi : DataItemBase
    {
        public const string _maskPassword = "******";
        public DataWiFi()
        {
            ItemType = Project.Enums.Data.DataCategory.WiFi;
            CheckPassWord = new Prism.Commands.DelegateCommand(OnCheckPassWord);
        }

        private void OnCheckPassWord()
        {
            // With no subscriber the check counts as not registered.
            var IsRegister = CheckIsRegistedEvent?.Invoke() ?? false;
            if (IsRegister)
            {
                // Assigning "" only raises a change notification, so bindings read the getter
                // again; the getter never returns the assigned value.
                Password = "";
                return;
            }
            IsShowRealPassword = false;
        }

        public string WiFiName { get; set;  }
        public event Func<bool> CheckIsRegistedEvent;
        public string RealPassword { get; set; }
        string password;
        public string Password { get 
            {
                // The getter overwrites the backing field on every read. For example, with the
                // flag false it returns "******" whatever RealPassword holds.
                password = isShowRealPassword ? RealPassword : _maskPassword;
                return password;
            } set 
            {
                SetProperty(ref password, value); 
            } }
        bool isShowRealPassword;
        public bool IsShowRealPassword { get => isShowRealPassword; set => SetProperty(ref isShowRealPassword, value); }

        public Prism.Commands.DelegateCommand CheckPassWord { get; set; }

        protected override void OnSearchData(string searchText)
        {
            // A cached child that matches is added as it is. Otherwise the child is searched
            // recursively and added only if that search left it with children.
            foreach (DataItemBase item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0) { Child.Add(item); }
                }
            }
            base.OnSearchData(searchText);
        }

        public override bool IsMatchSearch(string searchText)
        {
            // Matching ignores case, and a null WiFiName never matches.
            searchText = searchText.ToLower();
            return WiFiName?.ToLower().Contains(searchText) ?? false;
        }

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            var resultList = new List<object>();
            // Only IsChecked == true counts, so false and null are both excluded. When isDeleted
            // is requested, the item must also be marked deleted.
            if (IsChecked == true)
            {
                if ((isDeleted && IsDeleted) || !isDeleted)
                {
                    resultList.Add(OriginalData);
                }
            }
            return resultList;
        }
    }
}
