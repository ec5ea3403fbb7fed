/*
 * Carries the terms of one product license: which product, how it is verified, its platform type,
 * its usage term, how many devices may be activated, the newest iTunes and iOS versions it
 * supports, a last activation deadline, and whether the compatibility check runs. Each property
 * only reads or writes its backing field, with no checks or side effects.
 */
using ToolsHelper.Enum;
using ToolsHelper.Tool;

namespace ToolsHelper.Entity
{
    /// <summary>
    /// Fields with no initial value start at their type default, so the enum-typed fields hold the
    /// enum value 0 and the device count is 0 until set.
    /// </summary>
    public class LicenseInfoEntity
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        private ProductNameEnum _productName;

        /// <summary>
        /// 验证模式
        /// </summary>
        private VerifyEnum _verifyMode;

        /// <summary>
        /// 产品类型（IOS/Android/IOS&安卓，无界面）
        /// </summary>
        private ProductTypeEnum _productType;

        /// <summary>
        /// 期限（终身/试用/年/月）
        /// </summary>
        private ProductUsedTimeLimitEnum _productUsedTimeLimit;

        /// <summary>
        /// 允许激活设备数目
        /// </summary>
        private int _allowActivateDeviceNum;

        /// <summary>
        /// 最大兼容iTunes版本
        /// </summary>
        private string _maximumiTunesVersion = "";

        /// <summary>
        /// 最大兼容IOS版本
        /// </summary>
        private string _maximumIOSVersion = "";

        /// <summary>
        /// 最终激活时间期限
        /// </summary>
        private string _finallyActivationTimeLimit = "";

        /// <summary>
        /// 是否检查iTunes和IOS兼容性
        /// </summary>
        private bool _checkiTunesIOSTimeLimit = true;

        /// <summary>
        /// 产品名称属性
        /// </summary>
        public ProductNameEnum ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        /// <summary>
        /// 验证模式属性
        /// </summary>
        public VerifyEnum VerifyMode
        {
            get { return _verifyMode; }
            set { _verifyMode = value; }
        }

        /// <summary>
        /// 产品类型属性
        /// </summary>
        public ProductTypeEnum ProductType
        {
            get { return _productType; }
            set { _productType = value; }
        }

        /// <summary>
        /// 期限属性
        /// </summary>
        public ProductUsedTimeLimitEnum ProductUsedTimeLimit
        {
            get { return _productUsedTimeLimit; }
            set { _productUsedTimeLimit = value; }
        }

        /// <summary>
        /// 最大兼容iTunes版本属性
        /// </summary>
        public string MaximumiTunesVersion
        {
            get { return _maximumiTunesVersion; }
            // Any string is stored as given, so assigning null replaces the empty-string default
            // and readers must allow for it.
            set { _maximumiTunesVersion = value; }

        }

        /// <summary>
        /// 最大兼容IOS版本属性
        /// </summary>
        public string MaximumIOSVersion
        {
            get { return _maximumIOSVersion; }
            set { _maximumIOSVersion = value; }
        }

        /// <summary>
        /// 允许激活设备数目属性
        /// </summary>
        public int AllowActivateDeviceNum
        {
            get { return _allowActivateDeviceNum; }
            // There is no range check, so zero or negative counts are stored unchanged.
            set { _allowActivateDeviceNum = value; }
        }

        /// <summary>
        /// 最终激活时间期限属性
        /// </summary>
        public string FinallyActivationTimeLimit
        {
            get { return _finallyActivationTimeLimit; }
            // Kept as text; no date format is parsed or enforced here.
            set { _finallyActivationTimeLimit = value; }
        }

        /// <summary>
        /// 是否检查iTunes和IOS兼容性属性
        /// </summary>
        public bool CheckiTunesIOSTimeLimit
        {
            // Starts as true, so the compatibility check is on unless a caller turns it off.
            get { return _checkiTunesIOSTimeLimit; }
            set { _checkiTunesIOSTimeLimit = value; }
        }
    }
}
