using System;
using UnityEngine;

namespace SolteDor
{
    /// <summary>
    /// Where the client finds its server and keeps downloaded content. The server base URL comes
    /// from the environment variable GAME_SERVER_URL (default http://127.0.0.1:8080); content is
    /// served by the same server under /dlc/.
    /// </summary>
    public static class VCAppConfig
    {
        private const string DEFAULT_SERVER_URL = "http://127.0.0.1:8080";

        /// <summary>
        /// Base URL without a trailing "/"; API paths ("/api/x.php") are appended to it.
        /// </summary>
        public static string API_URL_ROOT
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                if (string.IsNullOrEmpty(url))
                {
                    url = DEFAULT_SERVER_URL;
                }
                return url.TrimEnd('/');
            }
        }

        public static string SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT
        {
            get { return API_URL_ROOT + "/dlc/"; }
        }

        public static string SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT
        {
            get { return Application.persistentDataPath + "/dlc/"; }
        }

        public static string VGUARD_DOWNLOAD_URL
        {
            get { return API_URL_ROOT + "/dlc/vguard/"; }
        }

        /// <summary>
        /// The link-banner service's host, named in TALSARIXLinkUtility; its paths are asked of the URL in
        /// GAME_LINK_URL (default: the game server's, whose stand-in answers them).
        /// </summary>
        public const string LINK_HOST_URL = "https://ads.example";

        public static string LINK_URL_ROOT
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_LINK_URL");
                return string.IsNullOrEmpty(url) ? API_URL_ROOT : url.TrimEnd('/');
            }
        }
    }
}
