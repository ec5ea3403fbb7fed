/*
 * WebClient subclass that keeps its own CookieContainer, read-only to callers, and sets Encoding
 * to UTF-8 for the string conversions WebClient performs.
 */
using System;
using System.Net;
using System.Text;

namespace ToolsHelper.GoogleTracing
{
    // Sub class that stores a cookie container
    public class NetClient : WebClient
    {

        public CookieContainer cookieContainer { get; private set; }
        private DateTime requestdate = DateTime.MinValue;
        private int rangeFrom = -1;
        private int rangeTo = -1;

        public NetClient()
        {
            cookieContainer = new CookieContainer();
            Encoding = Encoding.UTF8;
        }
       
    }
}
