// Stands in for the firmware-site helper program (Samdownloader.exe): "samfw <page url>" reads the
// firmware page and prints "download_link : <url>" for the first link on it to a .zip package,
// resolved against the page; a page without one, or one that can't be read, prints the reason.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Samdownloader
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "samfw")
            {
                Console.WriteLine("usage: Samdownloader samfw <firmware page url>");
                return 1;
            }
            try
            {
                string page;
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    page = client.DownloadString(args[1]);
                }
                var match = Regex.Match(page, "href\\s*=\\s*[\"']([^\"']+\\.zip)[\"']", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    Console.WriteLine("no firmware package on " + args[1]);
                    return 2;
                }
                Console.WriteLine("model page : " + args[1]);
                Console.WriteLine("download_link : " + new Uri(new Uri(args[1]), match.Groups[1].Value));
                return 0;
            }
            catch (WebException ex)
            {
                Console.WriteLine("error : " + ex.Message);
                return 2;
            }
        }
    }
}
