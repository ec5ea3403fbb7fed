/*
 * Per-event values returned by AdditionalParameterCallBack; OnSubmit copies Language and any
 * non-empty device fields.
 */
namespace Core.Tracing.GA4.Model
{
    //额外的参数 基于GA4Service的回调
    public class GA4AdditionalParameter
    {
        public string CurrentModule { get; set; }
        public string AndroidModel { get; set; }
        public string DeviceBrand { get; set; }
        public string AndroidVersion { get; set; }
        public string Language { get; set; }
    }
}
