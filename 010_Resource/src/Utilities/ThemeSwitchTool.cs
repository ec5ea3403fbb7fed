/*
 * Keeps a cache of theme packs and swaps the chosen pack's dictionary into the WPF application's
 * merged resources. Packs come first from an already-loaded assembly exporting a type whose full
 * name contains "Theme.Default", then from every file in the Themes folder beside the executable.
 * Each assembly's first exported Config type supplies the key, name, index, XAML path and picture
 * through static fields. The list is filled on the first SetTheme call, or whenever it is empty,
 * and SetTheme falls back to the first pack if none has the requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using Utilities.WPF.Photo;
using Utilities;
using Utilities.FileOperation;
using System.Diagnostics;

namespace Resource.Utilities
{
    /// <summary>
    /// 支持的皮肤
    /// The first value is 0, so a value that is not set means White; Normal is another name for it.
    /// </summary>
    public enum SkinType
    {
        White = 0,
        Normal = White,
        GitHre,
        Dark,
        Jet,
        Nova
    }
    public class ThemeSwitchTool
    {
        #region 实例

        /// <summary>
        /// Every read of Instance takes _lockInit, so concurrent first reads create one instance.
        /// The constructor loads nothing; SetTheme does the loading.
        /// </summary>
        private static ThemeSwitchTool _themeSwitchTool;
        private static object _lockInit = new object();
        public static ThemeSwitchTool Instance
        {
            get
            {
                lock (_lockInit)
                {
                    if (_themeSwitchTool == null)
                    {
                        _themeSwitchTool = new ThemeSwitchTool();
                    }

                    return _themeSwitchTool;
                }
            }
        }

        #endregion

        private readonly string _skinFolderName = "Themes";

        /// <summary>
        /// Holds the type requested by the last SetTheme call that found any pack, even when a
        /// fallback pack was applied instead.
        /// </summary>
        public SkinType CurrentSkin = SkinType.White;

        /// <summary>
        /// 皮肤包缓存在集合中，手动切换则重新设置资源
        /// </summary>
        public List<SkinModel> skinList = new List<SkinModel>();

        private ThemeSwitchTool()
        {
        }

        /// <summary>
        /// 设置资源,
        /// </summary>
        /// <param name="skinType"></param>
        public void SetTheme(SkinType skinType = SkinType.White)
        {
            //如果第一次获取，需要加载皮肤包资源
            if (skinList.Count == 0)
            {
                GetSkinList();
            }

            if (skinList.Count == 0)
                return;

            // If no pack has the requested type, the first listed pack is applied, which is the
            // default pack when one was found.
            SkinModel defaultSkin = skinList.FirstOrDefault(p => p.SkinType == skinType);
            if (defaultSkin == null)
            {
                defaultSkin = skinList.First();
            }    

            if (defaultSkin != null)
            {
                // RemoveCurrentSkin takes dictionaries whose Source contains "Theme.". A pack's
                // URI matches when its assembly name or resource path includes that text, for
                // example "/Theme.Dark;component/Skin.xaml".
                RemoveCurrentSkin();
                Application.Current.Resources.MergedDictionaries.Add(defaultSkin.LResource);
            }
            this.CurrentSkin = skinType;
        }

        /// <summary>
        /// 移除当前应用内用到的皮肤包
        /// </summary>
        private void RemoveCurrentSkin()
        {
            // ToList copies the matches so removing them does not change the collection while it
            // is enumerated. A dictionary with no Source is kept.
            var lanotionguaage = Application.Current.Resources.MergedDictionaries
                ?.Where(p => p.Source?.OriginalString.Contains("Theme.") ?? false)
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
        /// 获取皮肤包列表
        /// 加载默认皮肤包
        /// 加载皮肤包文件夹的所有皮肤包
        /// 读取字典添加到集合
        /// </summary>
        private void GetSkinList()
        {
            try
            {
                // The default theme is read first so that it becomes the first-pack fallback in
                // SetTheme.
                LoadDefaultLanguage();

                var folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _skinFolderName);
                if (!Directory.Exists(folderPath))
                    return;

                var resourceFiles = Directory.GetFiles(folderPath);
                if (resourceFiles == null)
                    return;

                // Files are not filtered by extension here. One that is not an assembly fails in
                // Assembly.LoadFile and is dropped by ReadLanguage's empty catch.
                foreach (var path in resourceFiles)
                {
                    if (skinList.FirstOrDefault(p => Path.GetFileName(p.AssmeblyPath) == Path.GetFileName(path)) != null)
                        continue;

                    ReadLanguage(path);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the scan; packs read before it stay in the list.
                Trace.TraceError("Get skin list failed: " + ex.ToString());
            }
        }

        private void LoadDefaultLanguage()
        {
            var languageAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.ExportedTypes.FirstOrDefault(q => q.FullName.Contains("Theme.Default")) != null);
            if (languageAssembly != null)
            {
                this.ReadAssemably(languageAssembly, languageAssembly.Location);
            }
        }

        private void ReadLanguage(string path)
        {
            try
            {
                var assembly = Assembly.LoadFile(path);

                this.ReadAssemably(assembly, path);
            }
            catch (Exception ex)
            {
            }
        }

        private void ReadAssemably(Assembly assembly, string path)
        {
            if (assembly.ExportedTypes != null && assembly.ExportedTypes.Count() > 0)
            {
                foreach (var item in assembly.ExportedTypes)
                {
                    // Only the first exported type named exactly "Config" is read, and the return
                    // after adding it limits each assembly to one pack.
                    if (item.Name == "Config")
                    {
                        var model = new SkinModel();
                        var instance = assembly.GetType(item.FullName);

                        foreach (FieldInfo fs in instance.GetFields())
                        {
                            switch (fs.Name.ToLower())
                            {
                                case "skinkey":
                                    model.LKey = fs.GetValue(null)?.ToString();
                                    model.SkinType = MatchSkinType(model.LKey);
                                    break;
                                // Theme Config types also carry their display name in a field
                                // named languagename.
                                case "languagename":
                                    model.LName = fs.GetValue(null)?.ToString();
                                    break;
                                case "skinresourcename":
                                    var skinPath = fs.GetValue(null)?.ToString();
                                    // The field holds a path inside the assembly: "Dark.xaml" in
                                    // module "Theme.Dark.dll" gives
                                    // "/Theme.Dark;component/Dark.xaml".
                                    ReadSkinResource(model, $"/{Path.GetFileNameWithoutExtension(assembly.ManifestModule.ScopeName)};component/{skinPath}");
                                    break;
                                case "skinindex":
                                    // LIndex stays 0 when the value is missing or not an integer.
                                    int.TryParse(fs.GetValue(null)?.ToString(), out model.LIndex);
                                    break;
                                case "skinimagename":
                                    model.LImageName = fs.GetValue(null)?.ToString();
                                    // The picture is an embedded resource named by the Config
                                    // namespace plus the image name, so "Theme.Dark" and
                                    // "flag.png" give "Theme.Dark.flag.png".
                                    // GetManifestResourceStream returns null when no resource has
                                    // that name, and ReadLanguageImage then does nothing.
                                    ReadLanguageImage(model, assembly.GetManifestResourceStream(fs.DeclaringType.Namespace + "." + model.LImageName));
                                    break;
                            }
                        }

                        model.AssmeblyPath = path;
                        skinList.Add(model);
                        return;
                    }
                }
            }
        }

        private SkinType MatchSkinType(string lKey)
        {
            SkinType skinType = SkinType.White;

            switch(lKey)
            {
                case "":
                    break;
            }

            return skinType;
        }

        private void ReadLanguageImage(SkinModel languageModel, Stream stream)
        {
            if (stream == null) return;

            // The buffer is sized by the stream's Length, and its bytes are decoded through
            // ImageHelper.GetBitMapSource into the model's BitmapSource.
            byte[] content = new byte[stream.Length];
            int length = 0;
            do
            {
                length += stream.Read(content, length, content.Length);
            } while (length < content.Length);

            languageModel.LImageSource = ImageHelper.GetBitMapSource(content);
        }

        private void ReadSkinResource(SkinModel languageModel, string xamlPath)
        {
            // Setting Source loads the XAML at once. A bad path throws before the model is added,
            // so ReadLanguage drops the whole folder pack. For the default pack, the exception
            // ends GetSkinList through its catch.
            Uri uri = new Uri(xamlPath, UriKind.Relative);
            languageModel.LResource = new ResourceDictionary();
            languageModel.LResource.Source = uri;
        }
    }
}
