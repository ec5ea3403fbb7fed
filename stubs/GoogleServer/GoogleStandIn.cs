// Stands in for Google's servers on this machine: the sign-in of one test account and that
// account's data, served from the folder the test lays out, on a free port or the one given
// (LocalServers: 8703). Point Core.Google.GoogleHosts at BaseUrl + "/auth", "/oauth" and, for the
// data, at folders of it (the tests: "/android", "/whatsapp", "/contacts", "/calendar", "/photos").
//   POST /auth (form Email, Passwd)  - "Auth=<token>" for the test account (its password, or the browser
//                                      sign-in's token in its place), else 403 "Error=BadAuthentication"
//   GET  /oauth/auth?redirect_uri=X  - the browser sign-in: consents at once, redirects to X?code=...
//   POST /oauth/token                - {"access_token": token} for that code
//   GET  /oauth/userinfo             - the account's email and name
//   GET  anything else, with the token ("Authorization: Bearer <token>" or ?access_token=):
//        a file of the folder (the path, or the path + ".json"), or a folder's listing as JSON
//        [{"name","size","folder"}]; 404 when there is neither, 401 without the token.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace GoogleServer
{
    public class GoogleStandIn : IDisposable
    {
        private readonly string _folder;
        private readonly string _account;
        private readonly string _password;
        private readonly string _token = Guid.NewGuid().ToString("N");
        private readonly string _code = Guid.NewGuid().ToString("N");
        private readonly HttpListener _listener = new HttpListener();

        public GoogleStandIn(string folder, string account, string password, int port = 0)
        {
            _folder = folder;
            _account = account;
            _password = password;
            var free = new TcpListener(IPAddress.Loopback, port);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                if (path == "/auth" && request.HttpMethod == "POST")
                {
                    var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                    bool known = string.Equals(form["Email"], _account, StringComparison.OrdinalIgnoreCase) && (form["Passwd"] == _password || form["Passwd"] == _token);
                    Send(response, known ? 200 : 403, known ? "Auth=" + _token : "Error=BadAuthentication");
                }
                else if (path == "/oauth/auth")
                {
                    response.Redirect(request.QueryString["redirect_uri"] + "?code=" + _code);
                    response.Close();
                }
                else if (path == "/oauth/token" && request.HttpMethod == "POST")
                {
                    var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                    bool known = form["code"] == _code;
                    Send(response, known ? 200 : 400, known ? JsonConvert.SerializeObject(new { access_token = _token }) : "{\"error\":\"invalid_grant\"}");
                }
                else if (!HasToken(request))
                {
                    Send(response, 401, "");
                }
                else if (path == "/oauth/userinfo")
                {
                    Send(response, 200, JsonConvert.SerializeObject(new { email = _account, name = _account.Split('@')[0] }));
                }
                else
                {
                    SendStored(response, path);
                }
            }
            catch (Exception e)
            {
                try { Send(response, 500, e.Message); } catch (Exception) { }
            }
        }

        private bool HasToken(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            return header.EndsWith(" " + _token) || request.QueryString["access_token"] == _token;
        }

        private void SendStored(HttpListenerResponse response, string path)
        {
            string root = Path.GetFullPath(_folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string local = Path.GetFullPath(Path.Combine(_folder, path.Trim('/')));
            if (!(local + Path.DirectorySeparatorChar).StartsWith(root))
            {
                Send(response, 404, "");
            }
            else if (Directory.Exists(local))
            {
                var entries = new DirectoryInfo(local).GetFileSystemInfos().OrderBy(e => e.Name).Select(e => new
                {
                    name = e.Name,
                    size = e is FileInfo file ? file.Length : 0,
                    folder = e is DirectoryInfo
                });
                Send(response, 200, JsonConvert.SerializeObject(entries));
            }
            else if (File.Exists(local) || File.Exists(local + ".json"))
            {
                byte[] content = File.ReadAllBytes(File.Exists(local) ? local : local + ".json");
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
                response.Close();
            }
            else
            {
                Send(response, 404, "");
            }
        }

        private static void Send(HttpListenerResponse response, int status, string text)
        {
            byte[] content = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
