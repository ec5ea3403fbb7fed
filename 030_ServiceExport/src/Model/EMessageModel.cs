using Service.Export.Model.SocailModel;

namespace Service.Export.Model
{
    /// <summary>
    /// 社交类导出实体
    /// </summary> 
    public class EMessageModel : EModelBase
    {

        /// <summary>
        /// 社交App数据
        /// </summary>
        public SocialDetailModel SocialData { get; set; }

    }
}
