namespace Language.Default
{
    /// <summary>
    /// The English pack, taken as the default by LanguageSwitchTool; its Language.xaml holds every
    /// text and brush key the code looks up.
    /// </summary>
    public class Config
    {
        public static int LanguageIndex = 0;
        public static string LanguageKey = "en-US";
        public static string LanguageName = "English";
        public static string LanguageImageName = "English.png";
    }
}
