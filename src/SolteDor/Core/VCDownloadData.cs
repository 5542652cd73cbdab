using System;
using System.Collections.Generic;
using System.Text;

namespace SolteDor.Core
{
    /// <summary>
    /// One file to fetch: where from, where to, and how it went. The downloaders derive from it.
    /// </summary>
    public abstract class VCDownloadData
    {
        public VCDownloadResult Result { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Added to Url as a query string by GetUrl.
        /// </summary>
        public Dictionary<string, string> UrlParam { get; set; }

        /// <summary>
        /// null when the file is not saved.
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public float Timeout { get; set; }

        public bool IsDownloading { get; protected set; }

        /// <summary>
        /// The downloaded content, when the downloader keeps it.
        /// </summary>
        public byte[] bytes;

        /// <summary>
        /// Url with UrlParam appended: "a.png" and {v: "1f"} give "a.png?v=1f" ("&amp;" when Url
        /// already has a query).
        /// </summary>
        public string GetUrl()
        {
            if (UrlParam == null || UrlParam.Count == 0)
            {
                return Url;
            }
            StringBuilder builder = new StringBuilder(Url);
            char separator = Url.Contains("?") ? '&' : '?';
            foreach (KeyValuePair<string, string> pair in UrlParam)
            {
                builder.Append(separator);
                builder.Append(Uri.EscapeDataString(pair.Key));
                builder.Append('=');
                builder.Append(Uri.EscapeDataString(pair.Value ?? ""));
                separator = '&';
            }
            return builder.ToString();
        }
    }
}
