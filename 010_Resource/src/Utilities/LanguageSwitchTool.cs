/*
 * Keeps a cache of language packs and swaps the chosen pack's dictionary into the WPF
 * application's merged resources. Packs are found by reflection: first an already-loaded assembly
 * exporting a type whose full name contains "Language.Default", then each .dll in the Languages
 * folder beside the executable. In each assembly, the first exported type named Config supplies
 * the key, name and index through static fields; when it has a languageimagename field, the
 * assembly's Language.xaml becomes the pack's dictionary. SetLanguage resolves a key, swaps the
 * dictionary and writes the key back to config. The remaining methods map that stored key to short
 * codes, a LanguageType or an Accept-Language style string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Utilities;
using System.Diagnostics;
using Utilities.FileOperation;
using System.Threading;
using Utilities.Config;
using Resource.Properties;
using Microsoft.Win32;
using Utilities.Extensions;
using Utilities.WPF.Photo;
using Core.Tracing;

namespace Resource.Utilities
{
    public class LanguageSwitchTool
    {
        #region 实例

        /// <summary>
        /// Created on the first read of Instance. That read runs the constructor, so every language
        /// pack is loaded by reflection at that moment.
        /// </summary>
        private static LanguageSwitchTool switchTool;
        public static LanguageSwitchTool Instance
        {
            get
            {
                if (switchTool == null)
                {
                    switchTool = new LanguageSwitchTool();
                }

                return switchTool;
            }
        }

        #endregion

        /// <summary>
        /// 语言包缓存在集合中，手动切换则重新设置资源
        /// </summary>
        public List<LanguageModel> languageList = new List<LanguageModel>();

        /// <summary>
        /// Holds the key resolved by the last SetLanguage call that found any pack, after the
        /// fallbacks are applied. It is set even when no pack has that key and the current
        /// dictionary was left in place.
        /// </summary>
        public string Culture;

        /// <summary>
        /// 第一次获取的时候需要加载所有的语言包资源
        /// 后面使用直接切换
        /// </summary>
        private LanguageSwitchTool()
        {
            // Loading here means the list is already filled when Instance first returns.
            // SetLanguage reloads it only if the list has since been emptied.
            GetLanguageList();
        }

        /// <summary>
        /// 监视语言包文件改动
        /// </summary>
        private void Watcher_EventChanged(object arg1, EventArgs arg2, global::Utilities.FileOperation.WatchChangeType arg3)
        {
            // The changed file's name without its extension becomes the language key, so
            // "de-DE.dll" asks for key "de-DE". That selects a pack only if some Config key is
            // exactly that text; otherwise the current dictionary stays.
            if (arg2 is FileSystemEventArgs f_arg && f_arg != null)
            {
                var languageName = Path.GetFileNameWithoutExtension(f_arg.FullPath);

                //如果加载完成后，修改了语言包，则会触发文件事件，先清空集合，然后重新获取列表，再设置资源
                languageList.Clear();
                // Clearing the list first makes SetLanguage rebuild it from the default assembly
                // and the folder before applying the key, so the edited file is read again.
                SetLanguage(languageName);
            }
        }

        /// <summary>
        /// 设置资源,
        /// </summary>
        /// <param name="languageKey"></param>
        public void SetLanguage(string languageKey = "")
        {
            // The value stored under Root/UserInfo is the previously chosen key. It is both the
            // fallback when no key is passed and the value compared against before writing.
            var oldLanguageKey = ConfigTool.Instance.GetValueOfSecondNode<string>(
                CRootKey.Root,
                CSecondNodeKey.UserInfo);

            //如果第一次获取，需要加载语言包资源
            if (languageList.Count == 0)
            {
                GetLanguageList();
            }

            // If no pack was found at all, nothing changes, not even Culture.
            if (languageList.Count == 0)
                return;

            // The key is resolved in order: the explicit argument, then the stored key, then a key
            // derived from the thread culture, which falls back to "en-US".
            if (string.IsNullOrEmpty(languageKey))
            {
                languageKey = oldLanguageKey;
            }

            if (string.IsNullOrEmpty(languageKey))
            {
                languageKey = MatchCurrentThreadCulture();
            }

            // This is an exact, case-sensitive match on LKey, and the first pack with that key
            // wins. The default pack is listed first, so it beats a folder pack with the same key.
            LanguageModel defultLanguage = languageList.FirstOrDefault(p => p.LKey == languageKey);
            if (defultLanguage != null)
            {
                // Old language dictionaries come out before the new one goes in, so only the
                // chosen pack's strings answer lookups. Lookups search the merged dictionaries
                // from the last added, so a leftover pack would be shadowed rather than removed.
                RemoveCurrentLanguage();
                Application.Current.Resources.MergedDictionaries.Add(defultLanguage.LResource);

                // Config is written only when the key changes. For example, stored "fr-FR" with
                // argument "de-DE" writes "de-DE", while re-applying "fr-FR" skips the write. On a
                // first run, a key taken from the thread culture is saved here.
                if (oldLanguageKey != defultLanguage.LKey)
                {
                    ConfigTool.Instance.SetValueOfSecondNode(
                        CRootKey.Root,
                        CSecondNodeKey.UserInfo,
                        defultLanguage.LKey);
                }
            }
            this.Culture = languageKey;

            //Dump日志里显示当前的语言environment
            TracingUserAction.Instance.CurrentLanguage = LanguageSwitchTool.GetServerAcceptLanguage();
        }

        /// <summary>
        /// 匹配当前用户的语言环境
        /// </summary>
        /// <returns></returns>
        private string MatchCurrentThreadCulture()
        {
            // The thread culture name is mapped by substring tests in the order shown, and the
            // first hit wins. For example, "de-AT" gives "de-DE", "pt-BR" gives "pt-PT", and
            // "zh-CN" or an empty name stays "en-US".
            string cultureKey = "en-US";
            string cultureName = Thread.CurrentThread.CurrentCulture.Name;
            if (!string.IsNullOrEmpty(cultureName))
            {
                if (cultureName.Contains("ar-"))
                {
                    cultureKey = "ar-AR";
                }
                else if (cultureName.Contains("de-"))
                {
                    cultureKey = "de-DE";
                }
                else if (cultureName.Contains("es-"))
                {
                    cultureKey = "es-MX";
                }
                else if (cultureName.Contains("fr-"))
                {
                    cultureKey = "fr-FR";
                }
                else if (cultureName.Contains("ja-"))
                {
                    cultureKey = "ja-JP";
                }
                else if (cultureName.Contains("it"))
                {
                    cultureKey = "it-IT";
                }
                else if (cultureName.Contains("pt-"))
                {
                    cultureKey = "pt-PT";
                }
                else if (cultureName.Contains("ko-"))
                {
                    cultureKey = "ko-KR";
                }
                else if (cultureName.Contains("zh-TW"))
                {
                    cultureKey = "zh-TW";
                }
                else if (cultureName.Contains("nl-"))
                {
                    cultureKey = "nl-NL";
                }
                else if (cultureName.Contains("tr-"))
                {
                    cultureKey = "tr-TR";
                }
            }

            return cultureKey;
        }

        /// <summary>
        /// 移除当前应用内用到的语言包
        /// </summary>
        private void RemoveCurrentLanguage()
        {
            // Any merged dictionary whose Source text contains "Language" is taken; this matches
            // the Language.xaml URIs built by ReadLanguageResource. A dictionary with no Source is
            // kept, because the null check falls back to false. ToList copies the matches so the
            // collection is not changed while it is enumerated.
            var lanotionguaage = Application.Current.Resources.MergedDictionaries
                ?.Where(p => p.Source?.OriginalString.Contains("Language") ?? false)
                ?.ToList();

            if (lanotionguaage != null)
            {
                for (var i = 0; i < lanotionguaage.Count(); i++)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(lanotionguaage[i]);
                }
            }
        }

        /// <summary>
        /// 获取语言包列表
        /// 加载本目录的所有语言包
        /// 加载语言包文件夹的所有语音包
        /// 读取字典添加到集合
        /// </summary>
        private void GetLanguageList()
        {
            try
            {
                // Clearing first lets this run again without adding the same packs twice.
                languageList.Clear();

                // The default pack is read before the folder, so it comes first in list order and
                // wins key lookups.
                LoadDefaultLanguage();


                var folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
                // Without a Languages folder, the list holds just the default pack, if one was
                // found.
                if (!Directory.Exists(folderPath))
                    return;

                var resourceFiles = Directory.GetFiles(folderPath);
                if (resourceFiles == null)
                    return;

                foreach (var path in resourceFiles)
                {
                    // The suffix test is case-sensitive, so only names ending exactly in ".dll"
                    // are loaded.
                    if (!path.EndsWith(".dll"))
                        continue;

                    // A file is skipped when a listed pack came from a file with the same name,
                    // for example a folder copy of the default assembly.
                    if (languageList.FirstOrDefault(p => Path.GetFileName(p.AssmeblyPath) == Path.GetFileName(path)) != null)
                        continue;

                    ReadLanguage(path);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the scan; packs read before it stay in the list.
                Trace.TraceError("Get language list failed: " + ex.ToString());
            }
        }

        private void LoadDefaultLanguage()
        {
            // Every loaded assembly is scanned for an exported type whose full name contains
            // "Language.Default", and the first such assembly is read. If reading ExportedTypes
            // throws, the exception reaches GetLanguageList's catch before any pack is added.
            var languageAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.ExportedTypes.FirstOrDefault(q => q.FullName.Contains("Language.Default")) != null);
            if (languageAssembly != null)
            {
                this.ReadAssemably(languageAssembly, languageAssembly.Location);
            }
        }

        private void ReadLanguage(string path)
        {
            try
            {
                // LoadFile loads from the exact path. A file that is not a loadable assembly, or
                // one whose Config or XAML fails to read, throws and is dropped by the empty catch
                // without a trace.
                var assembly = Assembly.LoadFile(path);

                this.ReadAssemably(assembly, path);
            }
            catch (Exception ex)
            {
            }
        }

        private void ReadAssemably(Assembly assembly, string path)
        {
            // Only the first exported type named exactly "Config", in any namespace, is used. The
            // method returns after adding it, so each assembly adds at most one pack.
            if (assembly.ExportedTypes != null && assembly.ExportedTypes.Count() > 0)
            {
                foreach (var item in assembly.ExportedTypes)
                {
                    if (item.Name == "Config")
                    {
                        var model = new LanguageModel();

                        var instance = assembly.GetType(item.FullName);

                        // Field names are compared lower-cased, so LanguageKey and LANGUAGEKEY
                        // both match. GetValue(null) reads static values, and ToString turns a
                        // constant of any type into text.
                        foreach (FieldInfo fs in instance.GetFields())
                        {
                            switch (fs.Name.ToLower())
                            {
                                case "languagekey":
                                    model.LKey = fs.GetValue(null)?.ToString();
                                    break;
                                case "languagename":
                                    model.LName = fs.GetValue(null)?.ToString();
                                    break;
                                case "languageindex":
                                    // LIndex stays 0 when the value is missing or not an integer;
                                    // "2" gives 2 and "two" gives 0.
                                    int.TryParse(fs.GetValue(null)?.ToString(), out model.LIndex);
                                    break;
                                case "languageimagename":
                                    // Only the presence of this field matters; its value is not
                                    // read. The pack URI uses the module file name without its
                                    // extension as the assembly name, so module "Lang.De.dll"
                                    // gives "/Lang.De;component/Language.xaml".
                                    ReadLanguageResource(model, $"/{Path.GetFileNameWithoutExtension(assembly.ManifestModule.ScopeName)};component/Language.xaml");
                                    break;
                            }
                        }

                        // The stored path lets GetLanguageList skip files already loaded. For the
                        // default pack it is the assembly's Location.
                        model.AssmeblyPath = path;
                        languageList.Add(model);
                        return;
                    }
                }
            }
            else
            {
                Trace.TraceInformation($"Load language <{path}> failed, exported types is empty.");
            }
        }

        private void ReadLanguageImage(LanguageModel languageModel, Stream stream)
        {
            // With a null stream the image stays unset. Otherwise the stream's bytes are collected
            // into a buffer sized by its Length and decoded by ImageHelper into the model.
            if (stream == null) return;

            byte[] content = new byte[stream.Length];
            int length = 0;
            do
            {
                length += stream.Read(content, length, content.Length);
            } while (length < content.Length);

            languageModel.LImageSource = ImageHelper.GetBitmapSource(content);
        }

        private void ReadLanguageResource(LanguageModel languageModel, string xamlPath)
        {
            // Setting Source makes WPF load the XAML at once, so a missing component throws here.
            // For folder packs, ReadLanguage catches it; for the default pack, GetLanguageList
            // does.
            Uri uri = new Uri(xamlPath, UriKind.Relative);
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = uri;

            languageModel.LResource = resourceDictionary;
        }

        public string GetCurrentCultureName()
        {
            // The stored key is lower-cased and reduced to a short code by substring tests, first
            // hit wins. For example, "ja-JP" gives "ja", "ko-KR" gives "kr", "zh-TW" gives "tw",
            // and an empty or unmatched value such as "en-US" gives "en".
            string cultureName = ConfigTool.Instance.GetValueOfSecondNode<string>(
                CRootKey.Root,
                CSecondNodeKey.UserInfo);

            if (!string.IsNullOrEmpty(cultureName))
            {
                cultureName = cultureName.ToLower();

                if (cultureName.Contains("ja"))
                {
                    cultureName = "ja";
                }
                else if (cultureName.Contains("fr"))
                {
                    cultureName = "fr";
                }
                else if (cultureName.Contains("de"))
                {
                    cultureName = "de";
                }
                else if (cultureName.Contains("es"))
                {
                    cultureName = "es";
                }
                else if (cultureName.Contains("ar"))
                {
                    cultureName = "ar";
                }
                else if (cultureName.Contains("it"))
                {
                    cultureName = "it";
                }
                else if (cultureName.Contains("pt"))
                {
                    cultureName = "pt";
                }
                else if (cultureName.Contains("kr"))
                {
                    cultureName = "kr";
                }
                else if (cultureName.Contains("tw"))
                {
                    cultureName = "tw";
                }
                else if (cultureName.Contains("nl"))
                {
                    cultureName = "nl";
                }
                else if (cultureName.Contains("tr"))
                {
                    cultureName = "tr";
                }
                else
                {
                    cultureName = "en";
                }
            }
            else
            {
                cultureName = "en";
            }

            return cultureName;
        }

        public LanguageType GetLanguageType()
        {
            // Every code GetCurrentCultureName returns has a case below; en is the starting value
            // in case none matches.
            LanguageType curType = LanguageType.en;
            string cultureName = GetCurrentCultureName();

            switch (cultureName)
            {
                case "en":
                    curType = LanguageType.en;
                    break;
                case "ja":
                    curType = LanguageType.ja;
                    break;
                case "fr":
                    curType = LanguageType.fr;
                    break;
                case "de":
                    curType = LanguageType.de;
                    break;
                case "es":
                    curType = LanguageType.es;
                    break;
                case "ar":
                    curType = LanguageType.ar;
                    break;
                case "it":
                    curType = LanguageType.it;
                    break;
                case "pt":
                    curType = LanguageType.pt;
                    break;
                case "kr":
                    curType = LanguageType.kr;
                    break;
                case "tw":
                    curType = LanguageType.tw;
                    break;
                case "nl":
                    curType = LanguageType.nl;
                    break;
                case "tr":
                    curType = LanguageType.tr;
                    break;
            }

            return curType;
        }

        public static string GetServerAcceptLanguage()
        {
            // This uses the same lower-cased substring order as GetCurrentCultureName, except that
            // Japanese maps to "jp". A value for which IsNullOrEmpty is true returns "en".
            string languageName = ConfigTool.Instance.GetValueOfSecondNode<string>(
            CRootKey.Root,
            CSecondNodeKey.UserInfo)?.ToLower();
            if (languageName.IsNullOrEmpty())
                return "en";

            string cultureName;
            if (languageName.Contains("ja"))
            {
                cultureName = "jp";
            }
            else if (languageName.Contains("fr"))
            {
                cultureName = "fr";
            }
            else if (languageName.Contains("de"))
            {
                cultureName = "de";
            }
            else if (languageName.Contains("es"))
            {
                cultureName = "es";
            }
            else if (languageName.Contains("ar"))
            {
                cultureName = "ar";
            }
            else if (languageName.Contains("it"))
            {
                cultureName = "it";
            }
            else if (languageName.Contains("pt"))
            {
                cultureName = "pt";
            }
            else if (languageName.Contains("kr"))
            {
                cultureName = "kr";
            }
            else if (languageName.Contains("tw"))
            {
                cultureName = "tw";
            }
            else if (languageName.Contains("nl"))
            {
                cultureName = "nl";
            }
            else if (languageName.Contains("tr"))
            {
                cultureName = "tr";
            }
            else
            {
                cultureName = "en";
            }
            return cultureName;
        }

        public static string GetServerAcceptFullLanguage()
        {
            // Builds an Accept-Language style value, so "fr-FR" gives "fr-FR,fr;q=0.9". zh is
            // tested first, so "zh-TW" also gives the zh-CN value. There are no branches for it,
            // pt, kr or tw, so "it-IT" gets the English value.
            string languageName = ConfigTool.Instance.GetValueOfSecondNode<string>(
            CRootKey.Root,
            CSecondNodeKey.UserInfo)?.ToLower();
            if (languageName.IsNullOrEmpty())
                return "en-US;en;q=0.9";

            string cultureName;
            if (languageName.Contains("zh"))
            {
                cultureName = "zh-CN,zh;q=0.9";
            }
            else if (languageName.Contains("ja"))
            {
                cultureName = "ja-JP,ja;q=0.9";
            }
            else if (languageName.Contains("fr"))
            {
                cultureName = "fr-FR,fr;q=0.9";
            }
            else if (languageName.Contains("de"))
            {
                cultureName = "de-DE,de;q=0.9";
            }
            else if (languageName.Contains("es"))
            {
                cultureName = "es-MX,es;q=0.9";
            }
            else if (languageName.Contains("ar"))
            {
                cultureName = "ar-AR,ar;q=0.9";
            }
            else if (languageName.Contains("nl"))
            {
                cultureName = "nl-NL,nl;q=0.9";
            }
            else if (languageName.Contains("tr"))
            {
                cultureName = "tr-TR,tr;q=0.9";
            }
            else
            {
                cultureName = "en-US;en;q=0.9";
            }
            return cultureName;
        }
    }

    /// <summary>
    /// One language pack as read by ReadAssemably: key and display name from the Config fields, the
    /// merged dictionary, and the file it came from.
    /// </summary>
    public class LanguageModel
    {
        public string LName { get; set; }
        public string LKey { get; set; }
        public string LImageName { get; set; }
        public ImageSource LImageSource { get; set; }
        /// <summary>
        /// LIndex is a field rather than a property so that int.TryParse can write to it as an out
        /// argument.
        /// </summary>
        public int LIndex = 0;
        public ResourceDictionary LResource { get; set; }
        public string AssmeblyPath { get; set; }
    }
}
