/*
 * Carries one HTTP outcome: the response code as text, which callers compare against "OK", and the
 * body in Result, which starts as "-1" until RequestHttpData fills it.
 */
namespace Service.DllResSvrLibrary.Resister
{
    public class VerifyResult
    {
        /// <summary>
        /// 请求响应代码(200 成功,40X 中间代码问题等，50X 服务器错误)
        /// </summary>
        public string ResponseCode { get; set; }

        public string Result { get; set; } = "-1";

        public string RegCode { get; set; } = "";
    }
}
