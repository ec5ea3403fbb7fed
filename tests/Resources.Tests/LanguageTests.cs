using Resource.Utilities;
using Utilities.Config;
using Tests.Shared;
using Xunit;

namespace Resources.Tests
{
    public class LanguageTests
    {
        static LanguageTests()
        {
            WpfTypesForMono.Install();
        }

        /// <summary>
        /// The saved language key is turned into the short codes the modules, the servers and the
        /// analytics use; each rule has its own order and fallback.
        /// </summary>
        [Theory]
        [InlineData("ja-JP", "ja", LanguageType.ja, "jp", "ja-JP,ja;q=0.9")]
        [InlineData("zh-TW", "tw", LanguageType.tw, "tw", "zh-CN,zh;q=0.9")]
        [InlineData("it-IT", "it", LanguageType.it, "it", "en-US;en;q=0.9")]
        [InlineData("", "en", LanguageType.en, "en", "en-US;en;q=0.9")]
        public void SavedLanguage_GivesTheCodesOfItsRules(string saved, string culture, LanguageType type, string server, string fullServer)
        {
            string before = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Root, CSecondNodeKey.UserInfo);
            try
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, saved);

                Assert.Equal(culture, LanguageSwitchTool.Instance.GetCurrentCultureName());
                Assert.Equal(type, LanguageSwitchTool.Instance.GetLanguageType());
                Assert.Equal(server, LanguageSwitchTool.GetServerAcceptLanguage());
                Assert.Equal(fullServer, LanguageSwitchTool.GetServerAcceptFullLanguage());
            }
            finally
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, before ?? "");
            }
        }
    }
}
