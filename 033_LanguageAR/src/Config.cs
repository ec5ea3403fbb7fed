/*
 * Static, writable settings describing one language: its numeric index, locale key, native display
 * name and image file name.
 */
namespace Language.AR
{
    public class Config
    {
        public static int LanguageIndex = 6;
        public static string LanguageKey = "ar-AR";
        public static string LanguageName = "العربية";
        public static string LanguageImageName = "Arabic.png";
    }
}
