/*
 * The constructor's argument is used as the message id, not as Exception.Message.
 */
namespace GarviVo.Exceptions
{
    public class ZenteVanNotFoundException : BaseSymeVexLibException
    {
        public ZenteVanNotFoundException(string message)
            : base(message)
        {
            this.Category = "zenteVan could not be found";
        }
    }
}
