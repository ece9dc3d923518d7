/*
 * Extends WebClient so every request it builds carries a configurable timeout and a cookie
 * container, which lets cookies from one response be sent with later requests that use the same
 * container.
 */
using System;
using System.Net;

namespace VeldaVia.Client.Common
{
    public class WebClientEx : WebClient
    {
        /// <summary>
        /// Timeout is in milliseconds; the default 30 * 1000 is 30 seconds.
        /// </summary>
        public WebClientEx(int timeout = 30 * 1000)
        {
            this.cookieContainer = new CookieContainer();
            this.Timeout = timeout;
        }
        public WebClientEx(CookieContainer cookies, int timeout = 30 * 1000)
        {
            this.cookieContainer = cookies;
            this.Timeout = timeout;
        }
        private CookieContainer cookieContainer;

        public CookieContainer Cookies
        {
            get
            {
                return cookieContainer;
            }
            set
            {
                cookieContainer = value;
            }
        }

        /// <summary>
        /// 超时时间(毫秒)
        /// </summary>
        public int Timeout { get; set; }

        public object UserData { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            request.Timeout = this.Timeout;
            // The same value limits both the wait for a response and each read or write on the
            // stream.
            request.ReadWriteTimeout = Timeout;
            request.CookieContainer = cookieContainer;
            request.ServicePoint.ConnectionLimit = 1000;

            return request;
        }
    }
}
