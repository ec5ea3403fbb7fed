using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core.Google.Data.Models.user;
using Core.Google.Data.Tool.BaseTool;
using Newtonsoft.Json.Linq;

namespace Core.Google.Data.Login
{
    // Stands in for Google's sign-in in the browser: it opens GoogleHosts.OAuthUrl/auth with a
    // redirect to this machine, takes the code the page sends back, trades it for a token
    // (OAuthUrl/token) and reads the account (OAuthUrl/userinfo).
    /// <summary>
    /// Signs in to a Google account in the browser; LoginResult tells the outcome, after
    /// LoginGoogle has returned.
    /// </summary>
    public class LoginAccount
    {
        private static readonly LoginAccount _instance = new LoginAccount();

        public static LoginAccount Getinstance()
        {
            return _instance;
        }

        public event Action<bool, CloudLoginInfoModel> LoginResult;

        /// <summary>
        /// Opens the sign-in page; the system browser unless set otherwise.
        /// </summary>
        public Action<string> OpenBrowser { get; set; } = url => Process.Start(url);

        /// <summary>
        /// How long the sign-in page is waited for.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(5);

        public void LoginGoogle()
        {
            Task.Run(() =>
            {
                CloudLoginInfoModel info = null;
                try
                {
                    info = SignIn();
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("google sign-in failed: " + e.Message);
                }
                LoginResult?.Invoke(info != null, info);
            });
        }

        private CloudLoginInfoModel SignIn()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string redirect = $"http://127.0.0.1:{port}/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(redirect);
                listener.Start();
                var waiting = listener.GetContextAsync();
                string root = GoogleHosts.OAuthUrl.TrimEnd('/');
                OpenBrowser(root + "/auth?response_type=code&scope=email&redirect_uri=" + Uri.EscapeDataString(redirect));
                if (!waiting.Wait(Timeout)) return null;
                HttpListenerContext context = waiting.Result;
                string code = context.Request.QueryString["code"];
                byte[] page = Encoding.UTF8.GetBytes("You can close this page now.");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                if (string.IsNullOrEmpty(code)) return null;

                var request = (HttpWebRequest)WebRequest.Create(root + "/token");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes("grant_type=authorization_code&code=" + Uri.EscapeDataString(code) + "&redirect_uri=" + Uri.EscapeDataString(redirect));
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                string token;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    token = (string)JObject.Parse(reader.ReadToEnd())["access_token"];
                }
                JObject user = GoogleHttp.GetJson<JObject>(root + "/userinfo", token);
                return new CloudLoginInfoModel
                {
                    GoogleID = token,
                    Email = (string)user?["email"],
                    Name = (string)user?["name"],
                    Picture = (string)user?["picture"]
                };
            }
        }
    }
}
