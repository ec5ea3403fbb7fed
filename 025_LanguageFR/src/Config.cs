/*
 * Public static, writable fields describing French: numeric index, culture tag, display name,
 * image file.
 */
namespace Language.FR
{
    public class Config
    {
        public static int LanguageIndex = 2;
        public static string LanguageKey = "fr-FR";
        public static string LanguageName = "Français";
        public static string LanguageImageName = "French.png";
    }
}
