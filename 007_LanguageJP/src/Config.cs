/*
 * Static, writable settings for the Japanese language: index, locale key, display name and image
 * file.
 */
namespace Language.JP
{
    public class Config
    {
        public static int LanguageIndex = 4;
        public static string LanguageKey = "ja-JP";
        public static string LanguageName = "日本語";
        public static string LanguageImageName = "Japanese.png";
    }
}
