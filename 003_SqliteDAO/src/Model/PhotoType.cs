/*
 * Photo source kinds, implicitly numbered zero to three in declaration order.
 */
namespace SqliteDAO.Model
{
    public enum PhotoType
    {
        CameroRoll,
        PhotoStream,
        PhotoLibrary,
        Other
    }
}
