/*
 * Error levels numbered 1 to 3; zero matches no member.
 */
namespace GarviVo.CommonEnum
{
    public enum ErrorLevelEnum 
    {
        Error=1,//出现错误，排除正常情况，和一些非正常情况
        Remind=2,//弹出提示窗口提示用户,如侵权，不支持格式
        Confrim=3//弹出选择窗口，让用户选择
    }
}
