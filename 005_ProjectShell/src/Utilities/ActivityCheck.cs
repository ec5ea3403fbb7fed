/*
 * Downloads a remote plist that describes a timed promotion with a start phase and an end phase,
 * builds an ActivityModel for the current UI language, and raises EventActivityOngoing on the WPF
 * dispatcher when a phase is running. CheckAsync prepares a scratch folder and waits. It then
 * fetches the current time from the Date headers of several web sites and downloads and parses the
 * config on a worker thread. GetActivity walks the plist, downloads the banner image and the XAML
 * title into the scratch folder, and discards any model that still has an empty property. A small
 * local setting plist, rewritten by WriteSetting, holds a version and two flags, and LoadConfig
 * uses them to skip the start or end phase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Utilities.Plist;

namespace Project.Shell.Utilities
{
    /// <summary>
    /// The constructor is private, so the class is used only through Instance; that one object
    /// holds the scratch paths, language and fetched time that every check shares.
    /// </summary>
    public class ActivityCheck
    {
        /// <summary>
        /// Read once, when the type is first used; the built-in address is used only when the app
        /// setting key is absent.
        /// </summary>
        private static readonly string _configUrl = System.Configuration.ConfigurationManager.AppSettings["ActivityConfigUrl"] ?? "https://downloads.example/Activity/config/config-dk.plist";
        /// <summary>
        /// Name of the downloaded config file; CheckAsync deletes it right after LoadConfig has
        /// read it.
        /// </summary>
        private const string _configName = "acconfig.plist";
        /// <summary>
        /// Fixed folder name under the system temp path; each CheckAsync deletes and recreates this
        /// folder, so its contents live only until the next check.
        /// </summary>
        private const string _tempDirectoryName = "{50008145-5AFF-4DA4-A8CD-6C31D2FEB274}";
        /// <summary>
        /// Setting plist read by GetSetting and rewritten by WriteSetting; it sits next to the
        /// config file, so when no save folder is given it is wiped with the scratch folder on the
        /// next check.
        /// </summary>
        private const string _configSettingName = "activity.plist";

        private static object _lockInit = new object();
        private static ActivityCheck _instance;

        private object _lockEject = new object();
        /// <summary>
        /// isEjecting makes a second OnActivity call return at once while one is still being
        /// raised; isChecking does the same for CheckAsync while its background work runs.
        /// </summary>
        private bool isEjecting;
        private bool isChecking;

        /// <summary>
        /// Serializes WriteSetting calls so that two writers never interleave the delete and the
        /// rewrite of the setting file.
        /// </summary>
        private object _lockSetting = new object();

        private string tempPath;
        private string _configPath;
        private string _configSettingPath;

        public event Action<ActivityModel> EventActivityOngoing;
        /// <summary>
        /// Set by GetWebDateTime in local time; LoadConfig and GetContent compare the eject window
        /// against this value, not against the machine clock.
        /// </summary>
        private DateTime? _currentDateTime;
        /// <summary>
        /// Set by OnLanguaged; NotSet makes GetActivity return null, so no activity is raised.
        /// </summary>
        private LanguageType _language;

        private ActivityCheck()
        {
        }

        public static ActivityCheck Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the object exists,
                // and the inner test stops two threads that both saw null from creating two
                // objects.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                            _instance = new ActivityCheck();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns at once; the web time lookup and config download run on the thread pool after
        /// sleepSeconds, so the default of 2 gives a 2000 ms delay. Calls made while isChecking is
        /// set are dropped.
        /// </summary>
        public void CheckAsync(string configSaveFolderPath, string language, int sleepSeconds = 2)
        {
            try
            {
                if (isChecking) { return; }
                isChecking = true;

                Log("check activity");
                tempPath = Path.Combine(Path.GetTempPath(), _tempDirectoryName);
                try
                {
                    // Clears leftovers of earlier runs, such as images, titles and partial
                    // downloads; on the first run the folder is missing and the exception is only
                    // logged.
                    Directory.Delete(tempPath, true);
                }
                catch (System.Exception ex)
                {
                    Log("delete temp directory exception: " + ex.Message);
                }
                Directory.CreateDirectory(tempPath);
                // With no save folder given, the config and setting files share the scratch
                // folder.
                if (string.IsNullOrEmpty(configSaveFolderPath))
                    configSaveFolderPath = tempPath;
                Directory.CreateDirectory(configSaveFolderPath);
                _configPath = Path.Combine(configSaveFolderPath, _configName);
                _configSettingPath = Path.Combine(configSaveFolderPath, _configSettingName);

                // Resolved before the background work starts, because GetActivity reads _language.
                OnLanguaged(language);

                Task.Run(async () =>
                {
                    await Task.Delay(sleepSeconds * 1000);

                    await GetWebDateTime();
                    // Without a web time nothing can be compared, because the eject window is
                    // checked only against the fetched time.
                    if (!_currentDateTime.HasValue)
                    {
                        Log("get web time failed");
                        isChecking = false;
                        return;
                    }

                    await Task.Run(() =>
                    {
                        // A failed download passes null to LoadConfig; the config file is then
                        // deleted whatever the outcome, with errors ignored.
                        LoadConfig(DownloadFile(_configUrl, _configPath));
                        try
                        {
                            File.Delete(_configPath);
                        }
                        catch
                        {
                        }
                    });

                    isChecking = false;
                });
            }
            catch (System.Exception ex)
            {
                // Covers only the synchronous setup above; failures inside the background task do
                // not reach this handler.
                isChecking = false;
                Log("check activity exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Changes the language for later checks only; an activity that was already raised is not
        /// rebuilt.
        /// </summary>
        public void ChangeLanguage(string language)
        {
            OnLanguaged(language);
        }

        /// <summary>
        /// Matches two-letter codes as substrings of the lower-cased input in a fixed order, and
        /// the first hit wins. "de-DE" gives de, and "es-AR" gives es because es is tested before
        /// ar. Null, empty or unmatched text leaves NotSet.
        /// </summary>
        private void OnLanguaged(string language)
        {
            _language = LanguageType.NotSet;

            if (string.IsNullOrEmpty(language)) { return; }
            language = language.ToLower();
            if (language.Contains("de")) { _language = LanguageType.de; return; }
            if (language.Contains("fr")) { _language = LanguageType.fr; return; }
            if (language.Contains("es")) { _language = LanguageType.es; return; }
            if (language.Contains("it")) { _language = LanguageType.it; return; }
            if (language.Contains("ja")) { _language = LanguageType.ja; return; }
            if (language.Contains("ar")) { _language = LanguageType.ar; return; }
            if (language.Contains("pt")) { _language = LanguageType.pt; return; }
            if (language.Contains("en")) { _language = LanguageType.en; return; }
        }

        /// <summary>
        /// Queries four sites at once, waits for all of them and keeps the first result in list
        /// order that has a value, not the fastest one; if every request fails, _currentDateTime is
        /// left unchanged.
        /// </summary>
        private async Task GetWebDateTime()
        {
            await Task.Run(() =>
            {
                List<string> list = new List<string>();
                list.Add("http://www.apple.com");
                list.Add("http://www.microsoft.com/");
                list.Add("http://www.bing.com");
                list.Add("http://www.google.com");

                List<Task<DateTime?>> tasks = new List<Task<DateTime?>>();

                foreach (var item in list)
                {
                    tasks.Add(RequestWebTime(item));
                }
                var ts = tasks.ToArray();
                // Blocks this pool thread until every request finishes, so the slowest site sets
                // the length of the wait.
                Task.WaitAll(ts);
                foreach (var item in tasks)
                {
                    if (item.Result.HasValue)
                    {
                        _currentDateTime = item.Result.Value;
                        return;
                    }
                }
            });
        }
        
        /// <summary>
        /// Reads the HTTP Date header of a GET response, and Convert.ToDateTime turns its GMT form
        /// into local time. Any exception, including an error status or an unparsable header,
        /// yields null, so one failing site does not fail the lookup.
        /// </summary>
        private async Task<DateTime?> RequestWebTime(string url)
        {
            DateTime? dateTime = null;
            await Task.Run(() => 
            {
                try
                {
                    WebHeaderCollection headers = ((HttpWebResponse)WebRequest.CreateHttp(url).GetResponse()).Headers;
                    if (headers != null && headers.Count > 0)
                    {
                        string s = headers.Get("Date");
                        if (!string.IsNullOrEmpty(s))
                        {
                            dateTime = Convert.ToDateTime(s);
                        }
                    }
                }
                catch
                {
                }
            });
            return dateTime ;
        }

        /// <summary>
        /// Raises at most one phase per call: the start phase is preferred, and the end phase is
        /// tried only when start was not raised.
        /// </summary>
        private void LoadConfig(string configPath)
        {
            Log("read config <" + configPath + ">");

            Dictionary<string, System.Object> root = PListReadWrite.readPlist(configPath) as Dictionary<string, System.Object>;
            if (root == null) { return; }

            Log("get config info");

            // Both phases share the root-level Version and Image values; only their Content and
            // Track sections differ.
            ActivityModel start = GetActivity(root, "Start");
            ActivityModel end = GetActivity(root, "End");

            GetSetting(out int ver, out bool _isStart, out bool _isEnd);

            // The version is taken only from the start phase. A config older than the saved
            // version is ignored, and a newer one clears both saved flags so both phases can show
            // again: a saved 3 with a config 4 resets them, while equal versions keep them.
            if (start != null && start.Version < ver) { return; }
            if (start != null && start.Version > ver) { _isStart = false;_isEnd = false; }

            if (!_isStart && start!=null)
            {
                // Value is present here because CheckAsync stops when the web time is missing.
                if (start.IsOngoing(_currentDateTime.Value))
                {
                    start.IsActivityStart = true;
                    OnActivity(start);
                    return;
                }
            }

            if (!_isEnd && end!=null)
            {
                if (end.IsOngoing(_currentDateTime.Value))
                {
                    end.IsActivityStart = false;
                    OnActivity(end);
                    return;
                }
            }

            Log(string.Format("<{0}> is not available",_language));
        }

        /// <summary>
        /// Dispatcher.Invoke runs the handlers synchronously on the UI thread, so this worker waits
        /// until they return; with no current Application nothing is raised.
        /// </summary>
        private void OnActivity(ActivityModel christmas)
        {
            if (isEjecting) { return; }
            isEjecting = true;

            lock (_lockEject)
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    EventActivityOngoing?.Invoke(christmas);
                });

                isEjecting = false;
            }
        }

        #region Parse Config

        /// <summary>
        /// Returns null when no language is set, or when any property of the built model is null or
        /// an empty string. That also covers the brushes, buy URL and images that GetContent fills
        /// only inside the eject window. Value-type properties are never null, so a Version left at
        /// -1 passes here and is rejected later by IsOngoing.
        /// </summary>
        private ActivityModel GetActivity(Dictionary<string, System.Object> root, string key)
        {
            if (_language == LanguageType.NotSet) { return null; }

            ActivityModel activity = new ActivityModel();

            // Version and Group are stored as strings in the plist; GetDictionaryValue casts
            // directly, so a value of another type throws InvalidCastException.
            if (int.TryParse(GetDictionaryValue<string>(root, "Version"), out int ver))
            {
                activity.Version = ver;
            }

            var image = GetDictionaryValue<Dictionary<string, System.Object>>(root, "Image");
            activity.ImageUrl = GetDictionaryValue<string>(image, "Win");

            // A missing phase key gives null here, and the null-tolerant lookups then leave the
            // model unfilled, so the final check returns null.
            var child = GetDictionaryValue<Dictionary<string, System.Object>>(root, key);
            var content = GetDictionaryValue<Dictionary<string, System.Object>>(child, "Content");
            GetContent(activity, content);

            var track = GetDictionaryValue<Dictionary<string, System.Object>>(child, "Track");
            activity.TrackOpened = GetTrack(track, "Opened");
            activity.TrackClickBuy = GetTrack(track, "ClickBuy");
            activity.TrackClickCancle = GetTrack(track, "ClickCancel");
            activity.TrackClickClose = GetTrack(track, "ClickClose");

            // 检测数据是否有空数据
            foreach (PropertyInfo item in activity.GetType().GetProperties())
            {
                // Reflection covers every public property, so a new property on ActivityModel must
                // be filled during parsing or every activity is dropped.
                object value = item.GetValue(activity);
                if (value == null) { return null; }
                if (item.PropertyType.Equals(typeof(string)) && string.IsNullOrEmpty(value.ToString())) { return null; }
            }
            return activity;
        }

        /// <summary>
        /// Picks the sub-dictionary named after the language enum value, such as "de"; a missing
        /// language entry returns early and leaves the text fields null.
        /// </summary>
        private void GetContent(ActivityModel activity, Dictionary<string, System.Object> content)
        {
            if (content == null) { return; }
            if (!content.TryGetValue(_language.ToString(), out System.Object top)) { return; }
            var root = top as Dictionary<string, System.Object>;
            if (int.TryParse(GetDictionaryValue<string>(root, "Group"), out int group))
            {
                activity.Group = group;
            }
            var title = GetDictionaryValue<Dictionary<string, System.Object>>(root, "Title");
            activity.TitleURL = GetDictionaryValue<string>(title,"Win");
            activity.Body = GetDictionaryValue<string>(root, "Body");
            activity.HighlightText = GetDictionaryValue<string>(root, "HighlightText");
            activity.HighlightCorlor = GetDictionaryValue<string>(root, "HighlightColor");
            activity.BuyContent = GetDictionaryValue<string>(root, "BuyContent");
            activity.CloseContent = GetDictionaryValue<string>(root, "CloseContent");

            GetContentTime(activity, root);

            // Without both eject times there is no window, so the URL, colors and images are never
            // loaded.
            if (!activity.EjectTime1.HasValue || !activity.EjectTime2.HasValue ) { return; }
            Log($"CurrentDT: {_currentDateTime}, DT1: {activity.EjectTime1}, DT2: {activity.EjectTime2}");

            // 判断是否满足弹出条件
            if (_currentDateTime > activity.EjectTime1 && _currentDateTime < activity.EjectTime2)
            { 
                // The bounds here are exclusive while IsOngoing's are inclusive, so at exactly
                // EjectTime1 or EjectTime2 these fields stay empty and GetActivity drops the
                // model. No files are downloaded outside the window.
                GetContentUrl(activity, root);
                GetContentColor(activity, root);
                DownloadContent(activity); // 下载Banner图片
            }
        }

        /// <summary>
        /// Time1 and Time2 are Unix seconds, read as any object and parsed through ToString, so
        /// both integer and string plist values work. If either value is missing or outside int
        /// range, both times stay null.
        /// </summary>
        private void GetContentTime(ActivityModel activity,Dictionary<string, System.Object> data)
        {
            var times = GetDictionaryValue<Dictionary<string, System.Object>>(data, "EjectTime");
            string time1 = GetDictionaryValue<System.Object>(times,"Time1")?.ToString();
            string time2 = GetDictionaryValue<System.Object>(times, "Time2")?.ToString();
            if (!int.TryParse(time1,out int tt1)) { return; }
            if (!int.TryParse(time2,out int tt2)) { return; }

            activity.EjectTime1 = ConvertDateTimeFromSeconds(tt1);
            activity.EjectTime2 = ConvertDateTimeFromSeconds(tt2);
        }

        private DateTime ConvertDateTimeFromSeconds(int sec)
        {
            // This DateTime has Unspecified kind, which ToLocalTime treats as UTC, so 3600 becomes
            // one hour past the epoch in UTC, shown in local time to match the local web time.
            DateTime dt = new DateTime(1970,1,1);
            dt = dt.AddSeconds(sec).ToLocalTime();
            return dt;
        }

        private void GetContentUrl(ActivityModel activity, Dictionary<string, System.Object> data)
        {
            if (data == null) { return; }
            var url = GetDictionaryValue<Dictionary<string, System.Object>>(data, "URL");
            activity.BuyUrl = GetDictionaryValue<string>(url, "Win");
        }

        /// <summary>
        /// A state missing from BuyColor yields a null brush, which makes GetActivity discard the
        /// model.
        /// </summary>
        private void GetContentColor(ActivityModel activity, Dictionary<string, System.Object> data)
        {
            if (data == null) { return; }
            var colors = GetDictionaryValue<Dictionary<string, System.Object>>(data, "BuyColor");
            activity.NormalBrush = GetColor(colors, "Normal");
            activity.HoverBrush = GetColor(colors, "Hover");
            activity.PressedBrush = GetColor(colors, "Pressed");
        }

        /// <summary>
        /// Returns null when the data or its key is missing; Color1 and Color2 are copied as raw
        /// strings into B1 and B2.
        /// </summary>
        private ColorModel GetColor(Dictionary<string, System.Object> data, string key)
        {
            ColorModel model = null;
            if (data != null)
            {
                var content = GetDictionaryValue<Dictionary<string, System.Object>>(data, key);
                if (content != null)
                {
                    model = new ColorModel();
                    model.B1 = GetDictionaryValue<string>(content, "Color1");
                    model.B2 = GetDictionaryValue<string>(content, "Color2");
                }
            }
            return model;
        }

        /// <summary>
        /// A missing dictionary or key gives default(T), such as false for bool; a present value of
        /// another type throws InvalidCastException from the direct cast.
        /// </summary>
        private T GetDictionaryValue<T>(Dictionary<string, System.Object> dic, string key)
        {
            if (dic == null) { return default(T); }
            if (dic.ContainsKey(key)) { return (T)dic[key]; }
            return default(T);
        }

        /// <summary>
        /// Needs Category, Action and the key spelled "Lable" to be present; otherwise it returns
        /// null, which makes GetActivity drop the model.
        /// </summary>
        private TrackModel GetTrack(Dictionary<string, System.Object> data, string key)
        {
            TrackModel track = null;
            if (data != null)
            {
                System.Object value = null;
                if (data?.TryGetValue(key,out value) == true)
                {
                    var dic = value as Dictionary<string, System.Object>;
                    if (dic != null
                        && dic.TryGetValue("Category", out var v_category)
                        && dic.TryGetValue("Action", out var v_action)
                        && dic.TryGetValue("Lable", out var v_lable))
                    {
                        track = new TrackModel()
                        {
                            Category = v_category.ToString(),
                            Action = v_action.ToString(),
                            Lable = v_lable.ToString()
                        };
                    }
                }
            }
            return track;
        }

        #endregion

        #region Downlaod

        /// <summary>
        /// Each file gets a fresh GUID name in the scratch folder, so earlier downloads are never
        /// overwritten. Failures are swallowed and leave BGImage or TitleSVG null, which IsOngoing
        /// rejects.
        /// </summary>
        private void DownloadContent(ActivityModel activity)
        {
            string tempPath = Path.Combine(this.tempPath, Guid.NewGuid().ToString("N"));
            string png = DownloadFile(activity.ImageUrl, tempPath);
            if (!string.IsNullOrEmpty(png) && File.Exists(png))
            {
                try
                {
                    // The BitmapImage is created on the UI thread so that UI handlers can use it
                    // without crossing threads.
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        activity.BGImage = new BitmapImage(new Uri(png, UriKind.RelativeOrAbsolute));
                    });
                }
                catch (System.Exception)
                {
                }
            }

            // The title is saved with a .xaml extension and loaded through a ResourceDictionary
            // only after IsDrawingMarkup accepts it.
            tempPath = Path.Combine(this.tempPath, Guid.NewGuid().ToString("N")+".xaml");
            string svg = DownloadFile(activity.TitleURL,tempPath);
            if (!string.IsNullOrEmpty(svg) && File.Exists(svg) && IsDrawingMarkup(svg))
            {
                try
                {
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        string keys = "";
                        var dic = new ResourceDictionary() { Source = new Uri(svg,UriKind.RelativeOrAbsolute) };
                        // Only the first key that the dictionary enumerates is used. Each accepted
                        // title adds another merged dictionary so that TryFindResource can find
                        // it, and a resource that is not a DrawingImage makes the cast throw,
                        // which is swallowed.
                        foreach (var item in dic.Keys)
                        {
                            keys = item.ToString();
                            break;
                        }
                        Application.Current.Resources.MergedDictionaries.Add(dic);
                        activity.TitleSVG = (DrawingImage)Application.Current.TryFindResource(keys);
                    });
                }
                catch (System.Exception)
                {
                }
            } 
        }

        // The title is loaded only when its markup is a resource dictionary of drawing types
        // (System.Windows.Media) with plain values, so a downloaded file makes no other object.
        private bool IsDrawingMarkup(string path)
        {
            try
            {
                // root stays true until the first element has been checked, so the final !root is
                // false for a file with no elements.
                bool root = true;
                using (XmlReader reader = XmlReader.Create(path))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) { continue; }
                        // Every element, including property elements, must be in the WPF
                        // presentation namespace.
                        if (reader.NamespaceURI != "http://schemas.microsoft.com/winfx/2006/xaml/presentation") { return false; }
                        // A property element such as DrawingImage.Drawing is checked by its type
                        // part, DrawingImage.
                        string type = reader.LocalName.Split('.')[0];
                        // The root must be ResourceDictionary; every later element must name a
                        // type in System.Windows.Media of the assembly that defines DrawingImage.
                        if (root ? reader.LocalName != "ResourceDictionary" : typeof(DrawingImage).Assembly.GetType("System.Windows.Media." + type) == null) { return false; }
                        root = false;
                        while (reader.MoveToNextAttribute())
                        {
                            // Values starting with a brace are markup extensions such as bindings
                            // or StaticResource, so they are refused.
                            if (reader.Value.TrimStart().StartsWith("{")) { return false; }
                            // Plain unprefixed attributes and namespace declarations pass; the
                            // only prefixed attribute allowed is x:Key.
                            if (reader.NamespaceURI == "" || reader.NamespaceURI == "http://www.w3.org/2000/xmlns/") { continue; }
                            if (reader.NamespaceURI != "http://schemas.microsoft.com/winfx/2006/xaml" || reader.LocalName != "Key") { return false; }
                        }
                    }
                }
                return !root;
            }
            catch (System.Exception)
            {
                // Malformed XML or a read error counts as not drawing markup.
                return false;
            }
        }

        /// <summary>
        /// Writes to a GUID-named temp file first and moves it to savePath only after the whole
        /// body is read, so savePath never holds a partial file, and an existing savePath is
        /// replaced. Returns savePath, or null for an empty URL or any failure. A partial temp file
        /// from a failure stays until the next CheckAsync clears the folder.
        /// </summary>
        private string DownloadFile(string url,string savePath)
        {
            if (string.IsNullOrEmpty(url)) { return null; }

            string tempPath = Path.Combine(this.tempPath, Guid.NewGuid().ToString("N"));
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                // A null proxy sends the request directly, bypassing any system proxy.
                request.Proxy = null;

                var response = (HttpWebResponse)request.GetResponse();
                var stream = response.GetResponseStream();
                var contentLength = response.ContentLength; //文件大小

                using (FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    while (true)
                    {
                        // Copies the body in 2048-byte chunks until Read returns 0 at its end.
                        var bytes = new byte[2048];
                        var size = stream.Read(bytes, 0, bytes.Length);
                        if (size == 0) { break; }
                        fs.Write(bytes, 0, size);
                    }
                }

                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                File.Move(tempPath, savePath);

                tempPath = savePath;
            }
            catch (System.Exception ex)
            {
                Log("download <" + url + "> exception: " + ex.Message);
                tempPath = null;
            }
            return tempPath;
        }

        #endregion

        /// <summary>
        /// Gives version 0 and both flags false when the file is missing. A missing key, or a file
        /// that is not a dictionary, gives the same defaults, and an unparsable Version gives 0.
        /// </summary>
        private void GetSetting(out int ver,out bool start, out bool end)
        {
            ver = 0;
            start = false;
            end = false;
            if (!File.Exists(_configSettingPath)) { return; }
            Dictionary<string, System.Object> root = PListReadWrite.readPlist(_configSettingPath) as Dictionary<string, System.Object>;
            string version = GetDictionaryValue<string>(root, "Version");
            start = GetDictionaryValue<bool>(root, "Start");
            end = GetDictionaryValue<bool>(root, "End");
            int.TryParse(version, out ver);
        }

        /// <summary>
        /// Null arguments keep the stored values, so a caller can change a single field: with a
        /// stored Version "3", Start false and End true, WriteSetting(null, true, null) writes "3",
        /// true, true. Version is written as a string because GetSetting reads it as one, and
        /// errors are swallowed.
        /// </summary>
        public async Task WriteSetting(int? ver, bool? start, bool? end)
        {
            await Task.Run(() =>
            {
                lock (_lockSetting)
                {
                    try
                    {
                        GetSetting(out int v, out bool s, out bool e);

                        // The old file is deleted only after its values were read above, and
                        // before the binary plist is written.
                        if (File.Exists(_configSettingPath))
                            File.Delete(_configSettingPath);
                        if (!ver.HasValue) { ver = v; }
                        if (!start.HasValue) { start = s; }
                        if (!end.HasValue) { end = e; }

                        Dictionary<string, System.Object> root = new Dictionary<string, object>()
                        {
                            { "Version",ver.Value.ToString() },
                            { "Start",start.Value },
                            { "End" ,end.Value }
                        };

                        PListReadWrite.writeBinary(root, _configSettingPath);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Writes to the console with a fixed prefix.
        /// </summary>
        private void Log(string msg)
        {
            Console.WriteLine("Activity Check: " + msg);
        }
    }

    /// <summary>
    /// Holds one phase; GetActivity returns it only when every reference property is set, and
    /// IsOngoing makes the final decision.
    /// </summary>
    public class ActivityModel
    {
        public bool IsActivityStart { get; set; }// 是活动开始还是结束
        /// <summary>
        /// -1 marks a Version or Group for which the config gave no parsable number.
        /// </summary>
        public int Version { get; set; } = -1;
        public int Group { get; set; } = -1;
        public string ImageUrl { get; set; }
        public ImageSource BGImage { get; set; } // 背景图
        public string TitleURL { get; set; }
        public DrawingImage TitleSVG { get; set; } // 标题标签
        public string Body { get; set; }
        public string HighlightText { get; set; }
        public string HighlightCorlor { get; set; }
        public string BuyContent { get; set; }
        public string BuyUrl { get; set; }
        public string CloseContent { get; set; }
        /// <summary>
        /// Local times converted from Unix seconds; GetContent's window test and IsOngoing both
        /// compare against them.
        /// </summary>
        public DateTime? EjectTime1 { get; set; }
        public DateTime? EjectTime2 { get; set; }

        public TrackModel TrackOpened { get; set; }
        public TrackModel TrackClickBuy { get; set; }
        public TrackModel TrackClickCancle { get; set; }
        public TrackModel TrackClickClose { get; set; }

        public ColorModel NormalBrush { get; set; }
        public ColorModel HoverBrush { get; set; }
        public ColorModel PressedBrush { get; set; }

        /// <summary>
        /// Needs a parsed version, a loaded banner and title, and the time inside the inclusive
        /// window. A null EjectTime makes the lifted comparison false, so the result is false.
        /// </summary>
        public bool IsOngoing(DateTime currentDateTime)
        {
            if (Version < 0) { return false; }
            if (BGImage == null) { return false; }
            if (TitleSVG == null) { return false; }
            if (currentDateTime >= EjectTime1 && currentDateTime <= EjectTime2) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Filled by GetTrack from the ToString of each plist value; Lable keeps the spelling of its
    /// key.
    /// </summary>
    public class TrackModel
    {
        public string Category { get; set; }
        public string Action { get; set; }
        public string Lable { get; set; }
    }

    /// <summary>
    /// GetColor fills B1 from Color1 and B2 from Color2 with the plist strings as they are, with no
    /// parsing.
    /// </summary>
    public class ColorModel
    {
        public string B1 { get; set; }
        public string B2 { get; set; }
    }
}
