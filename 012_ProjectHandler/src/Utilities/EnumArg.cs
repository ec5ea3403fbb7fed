/*
 * Option kinds that command tokens map to and that Main dispatches on.
 */
namespace Project.Handler.Utilities
{
    public enum EnumArg
    {
        Help = 0,
        Delete = 1,
        LogPath = 2,
    }
}
