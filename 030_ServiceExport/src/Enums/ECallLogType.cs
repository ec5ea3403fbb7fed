/*
 * Names call log kinds by direction and outcome; Unknown is the zero default.
 */
namespace Service.Export.Enums
{
    public enum ECallLogType
    {
        Unknown,
        InComing,
        InComing_Refused,
        InComing_Missed,
        OutGoing,
        OutGoing_NoResponse,
        OutGoing_Refused
    }
}
