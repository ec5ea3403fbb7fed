/*
 * Result codes 0 to 5; Success is 0, so a default value reads as Success.
 */
namespace GarviVo.CommonEnum
{
    public enum ResultTypeEnum
    {
        Success = 0,
        Failed = 1,
        Ignore = 2,
        Error = 3,
        Exist = 4,
        NotExist = 5
    }

   
}
