// Stands in for the servers the desktop program calls: the update and configuration download server (files of a
// folder), the registration and licence server (always refuses), the analytics collector (takes and drops), Google's
// servers (stubs/GoogleServer) and the Samsung firmware site with its ROM lists.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GoogleServer;

namespace LocalServers
{
    public static class Program
    {
        /// <summary>
        /// LocalServers &lt;folder&gt;: http://127.0.0.1:8700/ serves the files of the folder (by their path under
        /// it), :8701/ answers every registration call 403 with a short refusal text, :8702/ answers every analytics post 204, :8703/ is the Google
        /// stand-in serving the folder's google/, signing in the account of google/account.txt (address, then password,
        /// one a line; without that file there is none), and :8704/ serves samsung/ (a folder is a page of links to its files). The ports are those of
        /// 005_ProjectShell's App.config.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("LocalServers <folder>: serves the folder's files on http://127.0.0.1:8700/, refuses registration on :8701/, takes analytics on :8702/, serves google/ as Google on :8703/ and samsung/ as the firmware site on :8704/");
                return 1;
            }
            string folder = Path.GetFullPath(args[0]);
            Start("http://127.0.0.1:8700/", context => ServeFile(folder, context));
            Start("http://127.0.0.1:8701/", context =>
            {
                context.Response.StatusCode = 403;
                // The activation window shows the server's message; an empty one would read as no internet.
                byte[] refusal = Encoding.UTF8.GetBytes("This activation is refused.");
                context.Response.OutputStream.Write(refusal, 0, refusal.Length);
            });
            Start("http://127.0.0.1:8702/", context => context.Response.StatusCode = 204);
            string google = Path.Combine(folder, "google");
            if (File.Exists(Path.Combine(google, "account.txt")))
            {
                string[] account = File.ReadAllLines(Path.Combine(google, "account.txt"));
                new GoogleStandIn(google, account[0].Trim(), account[1].Trim(), 8703);
            }
            Start("http://127.0.0.1:8704/", context => ServeFile(Path.Combine(folder, "samsung"), context));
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
            bool page = Directory.Exists(path);
            if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || !File.Exists(path) && !page)
            {
                context.Response.StatusCode = 404;
                return;
            }
            string here = context.Request.Url.AbsolutePath.TrimEnd('/') + "/";
            byte[] body = page ? Encoding.UTF8.GetBytes(string.Concat(Directory.GetFiles(path).Select(f => $"<a href=\"{here}{Uri.EscapeDataString(Path.GetFileName(f))}\">{Path.GetFileName(f)}</a>\n")))
                : File.ReadAllBytes(path);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
