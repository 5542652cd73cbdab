using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SolteDor.Core
{
    /// <summary>
    /// Fetches one URL off the main thread and saves it. code is the HTTP status (200 on success),
    /// 408 on timeout, 1000 when the file cannot be written (1001: the storage is full), 0 when
    /// no connection was made.
    /// </summary>
    public class VHttp
    {
        private const int CODE_TIMEOUT = 408;
        private const int CODE_STORAGE_ERROR = 1000;
        private const int CODE_STORAGE_NO_SPACE = 1001;

        private static readonly HttpClient client = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly string url;
        private int timeoutSeconds = 10;

        public float progress { get; private set; }
        public int code { get; private set; }
        public byte[] data { get; private set; }

        public VHttp(string url)
        {
            this.url = url;
        }

        public void SetTimeout(int seconds)
        {
            timeoutSeconds = seconds;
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
            int seconds = timeoutSeconds;
            Task<byte[]> fetch = Task.Run(async () =>
            {
                using (System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
                {
                    try
                    {
                        using (HttpResponseMessage message = await client.GetAsync(url, cancel.Token))
                        {
                            code = (int)message.StatusCode;
                            return await message.Content.ReadAsByteArrayAsync(cancel.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        code = CODE_TIMEOUT;
                    }
                    catch (Exception)
                    {
                        code = 0;
                    }
                    return null;
                }
            });
            while (!fetch.IsCompleted)
            {
                yield return null;
            }

            if (code != 200)
            {
                yield break;
            }
            data = fetch.Result;
            progress = 1f;
            if (!string.IsNullOrEmpty(save_path))
            {
                IEnumerator write = VCLocalFileAccess.WriteAsync(save_path, data);
                while (write.MoveNext())
                {
                    yield return null;
                }
                VCLocalFileAccess.Result result = VCLocalFileAccess.GetWriteResult(write);
                if (result == VCLocalFileAccess.Result.ErrorStorageNoSpace)
                {
                    code = CODE_STORAGE_NO_SPACE;
                }
                else if (result != VCLocalFileAccess.Result.Success)
                {
                    code = CODE_STORAGE_ERROR;
                }
            }
        }
    }
}
