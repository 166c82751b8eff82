using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using ChatApp.Properties;

namespace ChatApp.Utils
{
    public static class Utility
    {
        private const string WEB_USER_MARKER = "^web^";
        private static string location;

        /// <summary>
        /// Records the country the client runs in; the web services are chosen by it.
        /// </summary>
        public static void SetLocation()
        {
            location = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public static bool IsChina()
        {
            return location == "CN";
        }

        /// <summary>
        /// The proxy set in the preferences, or a direct connection when none is set.
        /// </summary>
        public static IWebProxy GetProxy()
        {
            Settings s = Settings.Default;
            WebProxy proxy = string.IsNullOrEmpty(s.ProxyServer) ? new WebProxy() : new WebProxy("http://" + s.ProxyServer + ":" + s.ProxyPort, true);
            proxy.Credentials = string.IsNullOrEmpty(s.ProxyUsername) ? CredentialCache.DefaultCredentials : new NetworkCredential(s.ProxyUsername, s.ProxyPassword);
            return proxy;
        }

        /// <summary>
        /// Members chatting from the web chat sign in with a resource that carries the web marker.
        /// </summary>
        public static bool IsWebUser(string resource)
        {
            return resource != null && resource.ToLower().Contains(WEB_USER_MARKER);
        }

        public static string GetWebUserMarker(string resource)
        {
            return IsWebUser(resource) ? " (Web)" : string.Empty;
        }

        public static void OpenBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        public static string GetUrlResponse(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = GetProxy();
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// Folder received files are written to, ending with a separator.
        /// </summary>
        public static string GetDownloadFolderPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TordaVel Downloads");
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }
    }
}
