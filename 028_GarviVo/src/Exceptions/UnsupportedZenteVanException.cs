/*
 * Reports a device that is only partly supported; the id and parameters pass unchanged to the
 * base.
 */
namespace GarviVo.Exceptions
{
    public class UnsupportedZenteVanException : BaseSymeVexLibException
    {
        public UnsupportedZenteVanException(string msgId,params string[] msgParas)
            : base(msgId,msgParas)
        {
            this.Category = "zenteVan not fully supported";
        }
    }
}
