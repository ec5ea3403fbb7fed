/*
 * Queues finished GA payloads and posts them to GA4Service.CollectUrl from a single background
 * thread named "SubmitGA". The thread polls each second until IsCanSubmitGA is true, then pauses
 * 200 ms before each post. Each payload is serialized through Newtonsoft.Json, which is loaded at
 * construction from an embedded resource and called by reflection. A failed post is logged as a
 * warning and that payload is not queued again.
 */
using Core.Tracing.GA4.Model;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Core.Tracing.GA4.Utilities
{
    internal class GA4Core
    {
        /// <summary>
        /// Stays null only if loading fails; SerializeObject then returns an empty string, and
        /// CommitToGA4 skips empty bodies.
        /// </summary>
        private Assembly _json;

        /// <summary>
        /// Set by GA4Service.SetTraceParameter; both drain threads poll it.
        /// </summary>
        internal bool IsCanSubmitGA { get; set; }

        private bool _isSubmiting = false;
        private object _lockSubmit = new object();

        private GA4Core()
        {
            events = new ConcurrentQueue<GA>();

            Assembly asm = Assembly.GetExecutingAssembly();
            // The resource name is this assembly's simple name followed by
            // ".Resources.Dll.Newtonsoft.Json.dll". If no such resource exists, the stream is null
            // and the BinaryReader constructor throws, so Instance throws as well.
            Stream s = asm.GetManifestResourceStream($"{asm.GetName().Name}.Resources.Dll.Newtonsoft.Json.dll");
            byte[] bytes = null;
            using (BinaryReader br = new BinaryReader(s))
            {
                // Reads the whole resource in one call; its length is cast to int.
                bytes = br.ReadBytes((int)s.Length);
            }

            _json = Assembly.Load(bytes);
        }

        private static GA4Core _instance;
        private static object _lockInit = new object();
        private ConcurrentQueue<GA> events;

        public static GA4Core Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new GA4Core();
                        }
                    }
                }
                return _instance;
            }
        }

        internal void CommitGA(GA model)
        {
            // ConcurrentQueue lets several CommitGA tasks enqueue at once; Submit starts a drain
            // thread only when none is running.
            events.Enqueue(model);
            Submit();
        }

        private void Submit()
        {
            // Same check, lock and set pattern as GA4Service.WaitSubmit: only the caller that
            // flips the flag starts the thread.
            if (_isSubmiting)
                return;

            lock (_lockSubmit)
            {
                if (_isSubmiting)
                    return;
                _isSubmiting = true;
            }

            //启动新线程提交
            new Thread(() =>
            {
                //等待初始化完成
                while (!IsCanSubmitGA)
                {
                    Thread.Sleep(1000);
                }

                while (true)
                {
                    //队列提交
                    GA data;
                    if (events.TryDequeue(out data))
                    {
                        // Spaces out the requests; for example, five queued payloads spend at
                        // least one second in these sleeps.
                        Thread.Sleep(200);

                        string postData = Instance.SerializeObject(data);

                        CommitToGA4(postData);
                    }
                    else
                    {
                        break;
                    }
                }

                // Lets the next CommitGA start a fresh thread once this one has emptied the queue.
                _isSubmiting = false;
            })
            { Name = "SubmitGA" }.Start();
        }

        //使用程序集中的 json.dll序列化json
        private string SerializeObject(object obj)
        {
            if (_json == null)
                return string.Empty;

            // Looks up the static JsonConvert.SerializeObject(object) overload by name, so the
            // target passed to Invoke is ignored.
            return _json.GetType("Newtonsoft.Json.JsonConvert")
                   .GetMethod("SerializeObject", new Type[] { typeof(object) })
                   .Invoke(_json, new object[] { obj })?.ToString();
        }

        //提交到ga4
        private void CommitToGA4(string postData)
        {
            // Every payload is written to the trace output, including an empty one.
            Trace.WriteLine("GA: " + postData);
            if (string.IsNullOrEmpty(postData))
                return;

            // CollectUrl is read on each request, so changing it affects the next post.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GA4Service.CollectUrl);
            request.Method = "POST";
            request.ContentType = "application/json";
            try
            {
                byte[] bPostData = null;
                if (!string.IsNullOrEmpty(postData))
                {
                    bPostData = Encoding.UTF8.GetBytes(postData);
                }

                if (bPostData != null && bPostData.Length > 0)
                {
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(bPostData, 0, bPostData.Length);
                    }
                }

                // HttpWebRequest throws WebException for error status codes, so those end in the
                // warning below.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                var sCod = response.StatusCode.ToString();
                string charset = response.CharacterSet;
                Encoding encoding = Encoding.UTF8;
                if (!string.IsNullOrEmpty(charset))
                {
                    encoding = Encoding.GetEncoding(charset);
                }

                // For these success codes the response body is read to its end and discarded.
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.PartialContent)
                {
                    using (Stream respStream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(respStream, encoding))
                        {
                            sr.ReadToEnd();
                        }
                    }
                }

                if (response != null)
                    response.Close();
            }
            catch (Exception ex)
            {
                // Every failure, from connecting to reading the response, ends here; the payload
                // has already been dequeued.
                Trace.TraceWarning($"Commit GA4 Warning:{ex}");
            }
        }
    }
}
