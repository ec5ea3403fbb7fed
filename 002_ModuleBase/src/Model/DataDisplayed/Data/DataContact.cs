/*
 * Models a contact for display: names, a default avatar, a note, an organization, and lists of
 * phone numbers, emails, web sites, addresses, events and IM entries, each entry being a
 * ValueModel with a label and a value. CreateMenuItemPhone builds the header menu from resource
 * keys. Each ConatctMenuItemModel resolves its display text as soon as its key is set, and the
 * first item's text becomes the contact's Lable. Search filters cached children into Child and
 * matches a contact on name, nickname, phone or email. Selection returns the contact's own
 * OriginalData when it is checked and passes the deleted filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Project.Enums.Data;
using Resource.Utilities;
using Utilities.ThreadInvoke;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// 联系人
    /// </summary>
    public class DataContact : DataItemBase
    {
        private string nickName;
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
            get { return nickName; }
            set { SetProperty(ref nickName, value); }
        }

        private string fullName;

        /// <summary>
        /// 姓名
        /// </summary>
        public string FullName
        {
            get { return fullName; }
            set { SetProperty(ref fullName, value); }
        }

        /// <summary>
        /// Every contact starts with the default head image from resources until Header is
        /// replaced.
        /// </summary>
        private ImageSource header = ResourceManager.GetImageSourceValue("IMG_ContatcHead_Default");

        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource Header
        {
            get { return header; }
            set { SetProperty(ref header, value); }
        }

        /// <summary>
        /// 头像名称
        /// </summary>
        public string HeaderName { get; set; }
        /// <summary>
        /// QQ 用户ID
        /// </summary>
        public string Cid { get; set; }
        /// <summary>
        /// QQ 童鞋备注
        /// </summary>
        public string Mark { get; set; }

        private ValueModel note;

        /// <summary>
        /// 备注
        /// </summary>
        public ValueModel Note
        {
            get { return note; }
            set { SetProperty(ref note, value); }
        }

        private bool _IsHasHead;

        /// <summary>
        /// 是否有头像
        /// </summary>
        public bool IsHasHead
        {
            get { return _IsHasHead; }
            set { SetProperty(ref _IsHasHead, value); }
        }

        private string _Organization;

        /// <summary>
        /// 组织
        /// </summary>
        public string Organization
        {
            get { return _Organization; }
            set { SetProperty(ref _Organization, value); }
        }

        /// <summary>
        /// 生日
        /// </summary>
        public string BirthStr { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public ObservableCollection<ValueModel> PhoneNumber { get; set; }
        /// <summary>
        /// 网址
        /// </summary>
        public ObservableCollection<ValueModel> WebSite { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public ObservableCollection<ValueModel> postalAddress { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public ObservableCollection<ValueModel> Email { get; set; }
        /// <summary>
        /// 生日事件
        /// </summary>
        public ObservableCollection<ValueModel> EventData { get; set; }
        /// <summary>
        /// IM数据
        /// </summary>
        public ObservableCollection<ValueModel> ImData { get; set; }

        public DataContact()
        {
            // All list properties are created here, so IsMatchSearch can scan PhoneNumber and
            // Email, and callers can add entries, without null checks. Note likewise starts as an
            // empty ValueModel.
            PhoneNumber = new ObservableCollection<ValueModel>();
            Email = new ObservableCollection<ValueModel>();
            WebSite = new ObservableCollection<ValueModel>();
            postalAddress = new ObservableCollection<ValueModel>();
            EventData = new ObservableCollection<ValueModel>();
            ImData = new ObservableCollection<ValueModel>();
            Note = new ValueModel();

            ItemType = DataCategory.Contacts;
        }


        private string lable;

        /// <summary>
        /// 显示在首行的名字
        /// </summary>
        public string Lable
        {
            get { return lable; }
            set { SetProperty(ref lable, value); }
        }

        private ObservableCollection<ConatctMenuItemModel> _menuItemList;

        /// <summary>
        /// 联系人头部栏
        /// </summary>
        public ObservableCollection<ConatctMenuItemModel> MenuItemList
        {
            get { return _menuItemList; }
            set { SetProperty(ref _menuItemList, value); }
        }

        /// <summary>
        /// 创建头部栏里的菜单
        /// </summary>
        internal void CreateMenuItemPhone()
        {
           // The menu list and Lable are built inside the delegate handed to
           // FunctionInvoke.InvokeByMainThread. Each call assigns a new list to MenuItemList.
           FunctionInvoke.InvokeByMainThread(() =>  
           {
               MenuItemList = new ObservableCollection<ConatctMenuItemModel>();
               // The loop runs i from 4 to 12, giving nine items keyed contact_id_4 through
               // contact_id_12. The custom item keyed contact_id_13 follows, for ten items in
               // total.
               for (int i = 4; i < 13; i++)
               {
                   ConatctMenuItemModel model = new ConatctMenuItemModel();
                   model.ItemNameKey = "contact_id_" + i;
                   MenuItemList.Add(model);
               }
               ConatctMenuItemModel customizeModel = new ConatctMenuItemModel();
               customizeModel.ItemNameKey = "contact_id_13";
               customizeModel.IsCustomize = true;
               MenuItemList.Add(customizeModel);
               // Lable takes the resolved text of the first item, the one keyed contact_id_4,
               // which the ItemNameKey setter has already looked up.
               Lable = MenuItemList[0].ItemName;
           });           
        }

        /// <summary>
        /// 不区分大小写匹配数据
        /// </summary>
        /// <param name="searchText">搜索关键字</param>
        protected override void OnSearchData(string searchText)
        {
            //搜索子数据
            foreach (DataItemBase item in _cacheChild)
            {
                // A child is shown if it matches itself, or if its own search leaves it with
                // matching children. The contact's own fields are not checked here, and
                // _cacheChild must not be null for the loop to run.
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                    {
                        Child.Add(item);
                    }
                }
            }
            base.OnSearchData(searchText);
        }

        /// <summary>
        /// 不区分大小写模糊查询信息
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public override bool IsMatchSearch(string searchText)
        {

            // Full name and nickname match case-insensitively. Phone numbers and emails match when
            // any entry's Value contains the lowercased text. A contact fails only when all four
            // tests fail, and searchText must not be null.
            searchText = searchText.ToLower();
            if (!(FullName?.ToLower().Contains(searchText) ?? false)
                && !(NickName?.ToLower().Contains(searchText) ?? false)
                && PhoneNumber.FirstOrDefault(p => { return p.Value.Contains(searchText); }) == null
                && Email.FirstOrDefault(p => { return p.Value.Contains(searchText); }) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取选中需要保存和恢复的数据集
        /// </summary>
        /// <param name="isDeleted">是否已经删除</param>
        /// <param name="limitCount">限制获取数量 -1 获取全部</param>
        /// <returns></returns>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            // A contact counts as a single record. Its own OriginalData is returned when it is
            // checked, and with isDeleted true only when it is also marked deleted; children are
            // not collected.
            List<object> resultList = new List<object>();
            if (IsChecked == true)
            {
                //如果是已删除，则判断该数据是否已经删除
                if (isDeleted && IsDeleted || !isDeleted)
                {
                    resultList.Add(OriginalData);
                }
            }
            return resultList;
        }


    }

    /// <summary>
    /// 属性值Model
    /// </summary>
    public class ValueModel : ModelBase
    {
        private string lable;

        /// <summary>
        /// 标签
        /// </summary>
        public string Lable
        {
            get { return lable; }
            set { SetProperty(ref lable, value); }
        }

        private string values;

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get { return values; }
            set { SetProperty(ref values, value); }
        }

        public int DataID { get; set; }
    }

    /// <summary>
    /// 联系人头部栏菜单项显示
    /// </summary>
    public class ConatctMenuItemModel: Module.Base.ViewModel.ViewModelBase 
    {
        private string _itemNameKey;

        /// <summary>
        /// 显示菜单项
        /// </summary>
        public string ItemNameKey
        {
            get { return _itemNameKey; }
            set
            {
                // The key is stored first. A non-empty key immediately sets ItemName to the
                // resource text for that key, while a null or empty key leaves the previous
                // ItemName in place.
                _itemNameKey = value;
                if (!string.IsNullOrEmpty(value))  //菜单项的名称
                {
                    //一进来就要押语言显示
                    ItemName = base.GetResourceValue(value);
                }
            }
        }

        private string _itemName;

        /// <summary>
        /// 显示菜单项
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                // Every assignment raises the change notification for ItemName, even when the text
                // is unchanged.
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        private bool _isCustomize;

        /// <summary>
        /// 是否为自定义
        /// </summary>
        public bool IsCustomize
        {
            get { return _isCustomize; }
            set
            {
                _isCustomize = value;
            }
        }

        public ConatctMenuItemModel()
        {
        }

        private void ConatctMenuItemModel_UpdateLanguageEvent()
        {
        }
    }
}
