using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SolteDor.Core
{
    /// <summary>
    /// Fetches one URL through the engine's WWW and saves it. code is the HTTP status (200 on
    /// success), 408 on timeout, 1000 when the file cannot be written (1001: the storage is full),
    /// 0 when no connection was made.
    /// </summary>
    public class VHttp
    {
        private const int CODE_OK = 200;
        private const int CODE_TIMEOUT = 408;
        private const int CODE_STORAGE_ERROR = 1000;
        private const int CODE_STORAGE_NO_SPACE = 1001;

        private readonly string url;
        private float timeout = 10f;

        public float progress { get; private set; }
        public int code { get; private set; }
        public byte[] data { get; private set; }

        public VHttp(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Seconds without progress before the download counts as timed out.
        /// </summary>
        public void SetTimeout(int seconds)
        {
            timeout = seconds;
        }

        /// <summary>
        /// Yields null each frame until the exchange has finished, then writes the content to
        /// save_path (folders created).
        /// </summary>
        public IEnumerator ExecDownload(string save_path)
        {
            progress = 0f;
            code = 0;
            data = null;

            WWW www = null;
            IEnumerator request = VCWWWRequestExtension.WithTimoutAndTries(() => www = new WWW(url), timeout, 1);
            while (request.MoveNext())
            {
                if (request.Current is float)
                {
                    progress = (float)request.Current;
                }
                yield return null;
            }

            VCWWWRequestExtension.Result result = VCWWWRequestExtension.GetResult(request);
            if (result == VCWWWRequestExtension.Result.Timeout)
            {
                code = CODE_TIMEOUT;
            }
            else if (result != VCWWWRequestExtension.Result.Success)
            {
                Match status = Regex.Match(www.error ?? "", @"\b([1-5][0-9][0-9])\b");
                code = status.Success ? int.Parse(status.Groups[1].Value) : 0;
                if ((www.error ?? "").IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    code = CODE_TIMEOUT;
                }
            }
            else
            {
                code = CODE_OK;
                data = www.bytes;
                progress = 1f;
            }
            www.Dispose();
            if (code != CODE_OK || string.IsNullOrEmpty(save_path))
            {
                yield break;
            }

            IEnumerator write = VCLocalFileAccess.WriteAsync(save_path, data);
            while (write.MoveNext())
            {
                yield return null;
            }
            VCLocalFileAccess.Result writeResult = VCLocalFileAccess.GetWriteResult(write);
            if (writeResult == VCLocalFileAccess.Result.ErrorStorageNoSpace)
            {
                code = CODE_STORAGE_NO_SPACE;
            }
            else if (writeResult != VCLocalFileAccess.Result.Success)
            {
                code = CODE_STORAGE_ERROR;
            }
        }
    }
}
