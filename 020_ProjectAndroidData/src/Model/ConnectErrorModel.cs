using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Enums;

namespace Project.AndroidData.Model
{
    /// <summary>
    /// Pairs an error kind with a phone brand; the brand is MORE until a caller sets it.
    /// </summary>
    public class ConnectErrorModel
    {
        /// <summary> error type </summary>
        public ConnectErrorType connectErrorType { get; set; }

        /// <summary> device brand </summary>
        public BrandType brandType { get; set; } = BrandType.MORE;
    }
}
