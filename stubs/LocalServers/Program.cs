// Stands in for the servers the desktop program calls: the update and configuration download server (files of a
// folder), the registration and licence server (always refuses) and the analytics collector (takes and drops).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace LocalServers
{
    public static class Program
    {
        /// <summary>
        /// LocalServers &lt;folder&gt;: http://127.0.0.1:8700/ serves the files of the folder (by their path under
        /// it), :8701/ answers every registration call 403, :8702/ answers every analytics post 204.
        /// The ports are those of 005_ProjectShell's App.config.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("LocalServers <folder>: serves the folder's files on http://127.0.0.1:8700/, refuses registration on :8701/, takes analytics on :8702/");
                return 1;
            }
            string folder = Path.GetFullPath(args[0]);
            Start("http://127.0.0.1:8700/", context => ServeFile(folder, context));
            Start("http://127.0.0.1:8701/", context => context.Response.StatusCode = 403);
            Start("http://127.0.0.1:8702/", context => context.Response.StatusCode = 204);
            Console.WriteLine("Serving " + folder + "; Enter stops.");
            Console.ReadLine();
            return 0;
        }

        private static void Start(string prefix, Action<HttpListenerContext> answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    try
                    {
                        answer(context);
                        context.Response.Close();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private static void ServeFile(string folder, HttpListenerContext context)
        {
            string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] body = File.ReadAllBytes(path);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
