/*
 * Four service kinds implicitly numbered 0 to 3, with Bookmarks first.
 */
namespace GarviVo.Parsers.Information
{
    public enum ServiceType
    {
        Bookmarks,
        Notes,
        Contacts,
        Calendars
    }
}
