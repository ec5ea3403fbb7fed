/*
 * Media kind flags stored as uint bits; None is 0, and AllTypes sets all 32 bits, so it covers
 * every other member.
 */
namespace GarviVo.CPod
{
    public enum ReBindValueTypes : uint
    {
        None = 0x0000,
        AllMedia = 0x0001,
        Music = 0x0002,
        Movie = 0x0004,
        Tvshow = 0x0008,
        MusicVideo = 0x0010,
        Podcast = 0x0020,
        ItunesU = 0x0040,
        AudioBook = 0x0080,
        Ringtone = 0x0100,

        IBook = 0x0200,
        AllTypes = 0xFFFFFFFF
    }   

}
