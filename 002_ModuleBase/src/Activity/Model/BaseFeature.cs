using Module.Base.Model;
using System.Collections.Generic;
using System.Windows.Media;

namespace Module.Base.Activity.Model
{
    /// <summary>
    /// Bindable base for feature rows. Every property raises change notification through
    /// SetProperty except PrimaryID and ProductID, which are plain auto-properties.
    /// </summary>
    public class BaseFeature
        : ModelBase
    {
        private bool _isSelected;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool isSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// isActivity drives FeatureModel.IsCanSelect, so an activated row cannot be selected.
        /// </summary>
        private bool _isActivity;
        /// <summary>
        /// 是否为激活码
        /// </summary>
        public bool isActivity
        {
            get { return _isActivity; }
            set
            {
                SetProperty(ref _isActivity, value);
            }
        }

        /// <summary>
        /// Starts as an empty list. Assigning a new list notifies; adding to or removing from the
        /// existing list does not.
        /// </summary>
        private List<string> _FeatureList = new List<string>();
        /// <summary>
        /// 首页展示的功能的选择项目ID的集合
        /// </summary>
        public List<string> FeatureList
        {
            get { return _FeatureList; }
            set
            {
                SetProperty(ref _FeatureList, value);
            }
        }

        /// <summary>
        /// 主键ID
        /// 激活码用
        /// </summary>
        public int PrimaryID { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductID { get; set; }

        private bool _isToolKit;
        /// <summary>
        /// 是否是toolkit解锁
        /// </summary>
        public bool isToolKit
        {
            get { return _isToolKit; }
            set
            {
                SetProperty(ref _isToolKit, value);
            }
        }

        private bool _isError;
        /// <summary>
        /// 激活是否有异常
        /// </summary>
        public bool isError
        {
            get { return _isError; }
            set
            {
                SetProperty(ref _isError, value);
            }
        }

        private bool _isFree;
        /// <summary>
        /// 是否在使用免费代码
        /// </summary>
        public bool isFree
        {
            get { return _isFree; }
            set
            {
                SetProperty(ref _isFree, value);
            }
        }

        private ImageSource _ImgState;
        public ImageSource ImgState
        {
            get { return _ImgState; }
            set
            {
                this.SetProperty(ref _ImgState, value);
            }
        }
    }
}
