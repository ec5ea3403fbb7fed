/*
 * Lists the possible results of an update check: none, success, failure, or a specific network or
 * request error.
 */
namespace Project.Shell.Utilities.UpdateConfig
{
    /// <summary>
    /// 判断是否更新的状态枚举类型
    /// </summary>
    public enum UpdateStatueEnum
    {
        None,
        Success,
        Failed,
        NoNetwork,
        ServerRespondError,
        NetworkNotAllowAccess,
        BadRequest
    }
}
