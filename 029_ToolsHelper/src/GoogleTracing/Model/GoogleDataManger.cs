/*
 * Queues analytics hits, each a dictionary of query parameters, and sends each one as a request
 * URL through NetClient on a background task. The single instance is created lazily, and creating
 * it also restores any hits saved to a data file in the temp folder and deletes that file.
 * SendMessageToGoogleAnalytics enqueues a hit. It then either starts a task that drains the queue
 * through SendMsgToGoogle, or, when ukase is true, moves the whole queue into the data file for a
 * later start. The queue is static, and every access to it locks on the queue itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace ToolsHelper.GoogleTracing.Model
{
    public class GoogleDataManger
    {
        private static volatile GoogleDataManger _instance = null;
        private static readonly object lockHelper = new object();
        private static string seriPath = "";

        /// <summary>
        /// Address the hits go to (the analytics collect endpoint); a setting, pointing at this machine
        /// until the program sets it.
        /// </summary>
        public static string CollectUrl = "http://localhost/collect?";

        private const int msgLimit = 10;

        private const double durationSecond = 10;
        private double currentTime;
        private static object _DebugLocker = new object();
        private string _debugTestPath = "";
        /// <summary>
        /// DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds; for
        /// example, 25,000,000 ticks become 2.5.
        /// </summary>
        private double lastTime = (DateTime.Now.Ticks) / 10000000.0;

        /// <summary>
        /// 消息队列
        /// </summary>
        private static Queue<Dictionary<string, string>> msgQueue = null;

        //原子控制
        private AtomControl atomControl = new AtomControl();

        private GoogleDataManger()
        {
        }

        /// <summary>
        /// Must run after msgQueue is created, because it enqueues into it; CreateInstance calls it
        /// right after that, inside the lock. A read failure is logged and treated as no saved
        /// hits, and the file is deleted either way. Restored hits wait in the queue until the next
        /// send call starts a drain task.
        /// </summary>
        private static void LoadDataFromFile()
        {
            seriPath = Path.Combine(Tools.GetSystemiMobieTempPath(), "data");
            BinarySerialize< Queue<Dictionary<string, string>> > binarySerialize = new BinarySerialize< Queue<Dictionary<string, string>> >();

            if (File.Exists(seriPath))
            {
                Queue<Dictionary<string, string>> messageCache = null;
                try
                {
                    messageCache = binarySerialize.DeSerialize(seriPath);
                }
                catch (Exception exDeser)
                {
                    messageCache = null;
                    LogMessager.WriteInfo("google data serialize exception:" + exDeser.Message);
                }

                try
                {
                    if (messageCache != null && messageCache.Count > 0)
                    {
                        // Moves saved hits in their saved order into the fresh queue, so they go
                        // out before any hit queued later.
                        while (true)
                        {
                            if (messageCache.Count < 1)
                            {
                                break;
                            }
                            Dictionary<string, string> message = messageCache.Dequeue();
                            msgQueue.Enqueue(message);
                        }
                    }
                    if (File.Exists(seriPath))
                    {
                        File.Delete(seriPath);
                    }
                }
                catch(Exception exDeque)
                {
                    LogMessager.WriteInfo("google data dequeue exception:" + exDeque.Message);
                }
            }
        }

        /// <summary>
        /// Double-checked locking: the volatile field lets the outer null test skip the lock once
        /// the instance exists, and the inner test keeps two racing callers from both creating it
        /// and reloading the file.
        /// </summary>
        public static GoogleDataManger CreateInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                    {
                        _instance = new GoogleDataManger();
                        msgQueue = new Queue<Dictionary<string, string>>();

                        LoadDataFromFile();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Takes everything out of the queue under its lock, then writes the copy outside the lock,
        /// so enqueuing threads are not held up by file I/O. The copy is written only if no data
        /// file exists yet, and a serialization failure is logged.
        /// </summary>
        private void SerializeMsgToFile()
        {
            Queue<Dictionary<string, string>> messageCache = new Queue<Dictionary<string, string>>();

            lock (msgQueue)
            {
                while(true)
                {
                    if(msgQueue.Count < 1)
                    {
                        break;
                    }
                    Dictionary<string, string> message = msgQueue.Dequeue();
                    messageCache.Enqueue(message);
                }
            }

            BinarySerialize<Queue<Dictionary<string, string>>> binarySerialize = new BinarySerialize<Queue<Dictionary<string, string>>>();
            if(!File.Exists(seriPath))
            {
                try
                {
                    binarySerialize.Serialize(messageCache, seriPath);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Serialize google analyse exception:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Null or empty parameter sets are ignored. The hit is queued before anything is sent, so
        /// the drain task, or the file write when ukase is true, also takes hits left by earlier
        /// calls.
        /// </summary>
        public void SendMessageToGoogleAnalytics(Dictionary<string, string> parameters, bool ukase = false)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return;
            }

            lock (msgQueue)
            {
                msgQueue.Enqueue(parameters);
            }

            currentTime = (DateTime.Now.Ticks) / 10000000.0;

            if (ukase)
            {
                SerializeMsgToFile();
                return;
            }

            // Each call starts its own task, so several tasks may drain at once. Each dequeue is
            // locked, so every hit is taken by exactly one of them, and sending happens outside
            // the lock.
            Task.Factory.StartNew(() =>
           {
               while (true)
               {
                   Dictionary<string, string> parm;
                   lock (msgQueue)
                   {
                       if (msgQueue.Count < 1)
                       {
                           break;
                       }
                       parm = msgQueue.Dequeue();
                   }
                   try
                   {
                       SendMsgToGoogle(parm);
                   }
                   catch (Exception ex)
                   {
                       LogMessager.WriteInfo("Send message to GA failed: " + ex.Message);
                       LogMessager.WriteInfo("Send message to GA data: " + parm?.ToString());
                   }
               }
           }, TaskCreationOptions.None);
        }


        /// <summary>
        /// Builds the URL in a fixed order: CollectUrl, then the protocol version and the common
        /// fields from CommonInfo (hit type event, user agent, language, screen name), then any
        /// custom dimensions with non-empty values, then each caller key and value, appended as
        /// given. For example, parameters {ec: x} make the URL end in &amp;ec=x.
        /// </summary>
        public void SendMsgToGoogle(Dictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(CollectUrl);
            CommonInfo info = CommonInfo.GetInstance();
            string eventAlias = "event";
            string version = "1";

            string basicInfo = string.Format("v={0}&an={1}&tid={2}&av={3}&cid={4}&t={5}&ua={6}&ul={7}&cd={8}",
                version, info.UA_APP_NAME, info.TID, info.UA_APP_VERSION, info.UA_APP_ID, eventAlias, info.UserAgent, ToolsHelper.RegisterInfo.SoftwareInfo.CurrentLang, info.ScreenName);
            builder.Append(basicInfo);

            // Each custom dimension is added only when its source value is non-empty, so missing
            // device details leave no empty key in the URL.
            if (!string.IsNullOrEmpty(info.DeviceVersion))
            {
                builder.Append("&");
                builder.Append(CusDimensionSpider.CUSTOMER_METRIC1.ToString());
                builder.Append("=");
                builder.Append(info.DeviceVersion);
            }
            if (!string.IsNullOrEmpty(info.DeviceMod))
            {
                builder.Append("&");
                builder.Append(CusDimensionSpider.CUSTOMER_METRIC2.ToString());
                builder.Append("=");
                builder.Append(info.DeviceMod);
            }
            if (!string.IsNullOrEmpty(info.Brand))
            {
                builder.Append("&");
                builder.Append(CusDimensionSpider.CUSTOMER_METRIC3.ToString());
                builder.Append("=");
                builder.Append(info.Brand);
            }
            if (!string.IsNullOrEmpty(info.ProductDetailName))
            {
                builder.Append("&");
                builder.Append(CusDimensionSpider.CUSTOMER_METRIC4.ToString());
                builder.Append("=");
                builder.Append(info.ProductDetailName);
            }

            if (!string.IsNullOrEmpty(TracingUserAction.getInstence().SoftwareVersion))
            {
                builder.Append("&");
                builder.Append(CusDimensionSpider.SOFTWARE_VERSION.ToString());
                builder.Append("=");
                builder.Append(TracingUserAction.getInstence().SoftwareVersion);
            }

            // Keys follow dictionary enumeration order; a caller key equal to a common key such as
            // t appears twice in the URL.
            foreach (string str in parameters.Keys)
            {
                builder.Append("&");
                builder.Append(str);
                builder.Append("=");
                builder.Append(parameters[str]);
            }

            // A failed submit is retried once with the same URL; the result of the retry is not
            // checked, so a hit that fails twice is only logged.
            if(!SubmitDataToGA(builder))
            {
                SubmitDataToGA(builder);
            }
        }

        private void CreateFilePath()
        {
        }

        /// <summary>
        /// Returns true when the request completes without an exception, and false after logging
        /// one; the client is disposed in every case.
        /// </summary>
        private bool SubmitDataToGA(StringBuilder builder)
        {
            bool result = false;
            NetClient client = null;
            try
            {
                client = new NetClient();
                if (client != null)
                {
                    string path = builder.ToString();
                    client.DownloadString(path);
                }
                result = true;
            }
            catch(Exception ex)
            {
                result = false;
                LogMessager.WriteInfo("Request google analyse exception:"+ex.Message);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
            return result;
        }

        private void DebugTest(string s)
        {
        }

        /// <summary>
        /// Formats a URL and its parsed query pairs as a text block: a header carrying the URL, one
        /// key = value line per pair, then a closing brace.
        /// </summary>
        private string GetWriteLineData(string s)
        {
            string head = "params\n{\nurl = " + s;
            string tails = "\n}\n";

            string fatherID = "";

            Dictionary <string,string> paramsDict = GetQueryString(s);
            fatherID += head;

            foreach (var items in paramsDict)
            {
                fatherID = fatherID + items.Key + " = " + items.Value + "\n";
            }
            fatherID += tails;

            return fatherID;
        }

        private void TestFileSize()
        {
            if (File.Exists(_debugTestPath))
            {
                // The limit is 1 * 1024 * 1024 = 1,048,576 bytes; only a larger debug file reaches
                // CreateFilePath.
                if ((new FileInfo(_debugTestPath)).Length > 1 * 1024 * 1024)
                {
                    CreateFilePath();
                }
            }
        }

        /// <summary>
        /// Parses only the text after the first '?'; with no '?' or an empty string, the result is
        /// empty. '=' switches from key to value, '&amp;' stores the pair, and the first value for
        /// a repeated key is kept. For u?a=1&amp;b=22, a=1 is stored at the '&amp;', and b=22 when
        /// the last character is read.
        /// </summary>
        public Dictionary<string, string> GetQueryString(string queryString)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            bool inQuery = false;
            string key = "";
            string value = "";
            bool readingKey = true;
            for (int i = 0; i < queryString.Length; i++)
            {
                char c = queryString[i];
                if (inQuery)
                {
                    // A second '=' in one pair is dropped, so a=b=c yields the value bc.
                    if (c == '=')
                    {
                        readingKey = false;
                    }
                    else if (c == '&')
                    {
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, value);
                        }
                        key = "";
                        value = "";
                        readingKey = true;
                    }
                    else
                    {
                        if (readingKey)
                        {
                            key += c.ToString();
                        }
                        else
                        {
                            value += c.ToString();
                        }
                        // The last pair has no trailing '&', so it is stored when the final
                        // character is read; a string ending in '=' never reaches this branch, so
                        // its last key is not stored.
                        if (i == queryString.Length - 1)
                        {
                            //段长等于1的字符丢失问题
                            if (!dictionary.ContainsKey(key))
                            {
                                dictionary.Add(key, value);
                            }
                            key = "";
                            value = "";
                        }
                    }
                }
                else if (c == '?')
                {
                    inQuery = true;
                }
            }
            return dictionary;
        }
    }
}
