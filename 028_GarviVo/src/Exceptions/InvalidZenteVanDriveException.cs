/*
 * Two overloads report a drive that was not found; both set the same category and differ only in
 * whether format parameters are passed.
 */
using GarviVo.Parsers;

namespace GarviVo.Exceptions
{
    public class InvalidZenteVanDriveException : BaseSymeVexLibException
    {
        public InvalidZenteVanDriveException(string msgId)
            : base(msgId)
        {
            this.Category = "zenteVan Not Found";
        }

        public InvalidZenteVanDriveException(string msgId,params string[] msgParas)
            : base(msgId, msgParas)
        {
            this.Category = "zenteVan Not Found";
        }
    }
}
