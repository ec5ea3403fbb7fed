/*
 * Carries four boolean registration status flags as a plain data holder, separate from the
 * VerifyResult in Resister that holds HTTP outcomes.
 */
namespace Service.DllResSvrLibrary
{
    public class VerifyResult
    {
        public bool isRegister { get; set; }
        public bool isExpired { get; set; }
        public bool isComputerOver { get; set; }
        public bool isDeviceOver { get; set; }
    }
}
