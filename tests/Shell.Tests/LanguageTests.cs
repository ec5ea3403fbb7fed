using System.Globalization;
using System.Linq;
using System.Threading;
using Resource.Utilities;
using Utilities.Config;
using Xunit;

namespace Shell.Tests
{
    [Collection(nameof(ProgramStart))]
    public class LanguageTests
    {
        static LanguageTests()
        {
            ProgramStart.Install();
        }

        /// <summary>
        /// On a first start (no language saved, an English system) the program lists the four packs the
        /// build lays beside it and merges the default one, whose texts it then reads.
        /// </summary>
        [Fact]
        public void FirstStart_ListsThePacksBesideTheProgramAndSetsTheDefaultOne()
        {
            string before = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Root, CSecondNodeKey.UserInfo);
            try
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, "");

                LanguageSwitchTool.Instance.SetLanguage("");

                Assert.Equal(new[] { "ar-AR", "en-US", "fr-FR", "ja-JP" }, LanguageSwitchTool.Instance.languageList.Select(p => p.LKey).OrderBy(k => k));
                Assert.Equal("en-US", LanguageSwitchTool.Instance.Culture);
                Assert.Equal("en-US", ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Root, CSecondNodeKey.UserInfo));
                Assert.NotEmpty(ResourceManager.GetResourceValue("Product_Version"));
            }
            finally
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, before ?? "");
            }
        }

        /// <summary>
        /// On a first start on a Taiwan system the program takes Traditional Chinese.
        /// </summary>
        [Fact]
        public void FirstStart_OnATaiwanSystemTakesTraditionalChinese()
        {
            string before = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Root, CSecondNodeKey.UserInfo);
            string language = LanguageSwitchTool.Instance.Culture;
            CultureInfo system = Thread.CurrentThread.CurrentCulture;
            try
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, "");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-TW");

                LanguageSwitchTool.Instance.SetLanguage("");

                Assert.Equal("zh-TW", LanguageSwitchTool.Instance.Culture);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = system;
                LanguageSwitchTool.Instance.Culture = language;
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Root, CSecondNodeKey.UserInfo, before ?? "");
            }
        }
    }
}
