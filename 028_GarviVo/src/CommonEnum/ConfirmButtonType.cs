/*
 * Confirm button sets with fixed codes: OkCancel 0, Ok 1, None 2.
 */
namespace GarviVo.CommonEnum
{
    public enum ConfirmButtonType
    { 
        OkCancel=0,
        Ok=1,
        None=2
    }
}
