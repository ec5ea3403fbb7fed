/*
 * Raised when a device query fails; its category text says administrator rights are needed.
 */
namespace GarviVo.Exceptions
{
    public class DeviceQueryException : BaseSymeVexLibException
    {
        public DeviceQueryException() : base("Ex_DeviceQuery")
        {
            this.Category = "Calrivio Transfer requires administrator rights.";
        }
    }
}
