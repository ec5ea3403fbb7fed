/*
 * Seventeen members numbered from 0 in declaration order, so Other is 16.
 */
namespace Module.Base.Enums
{
    public enum OperateEnum
    {
        /// <summary>
        /// Only this member has an explicit value; each later one is one higher.
        /// </summary>
        Samsung_Without_Home=0,
        Samsung_With_Bixby_Home,
        Samsung_With_Home,
        Huawei_Nova_Before,
        Huawei_Nova_After,
        Huawei_Mate_Before,
        Huawei_Mate_After,
        Vivo_Before,
        Vivo_After,
        Google,
        OPPO,
        LG,
        OnePlus,
        Xiaomi,
        Sony,
        Motorola,
        Other

    }
}
