// Stands in for the engine's network layer: real HTTP through HttpClient and file:// reads, run off-thread and awaited by the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class HttpFetch
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly List<HttpFetch> inFlight = new List<HttpFetch>();

        readonly Task task;
        public byte[] bytes = new byte[0];
        public string error;
        public volatile bool done;

        public HttpFetch(string url, string method, HttpContent content)
        {
            lock (inFlight)
            {
                inFlight.Add(this);
            }
            task = Task.Run(() => Run(url, method, content));
        }

        async Task Run(string url, string method, HttpContent content)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path))
                    {
                        bytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        error = "Cannot open file " + path;
                    }
                    return;
                }
                using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    req.Content = content;
                    using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
                    {
                        bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!res.IsSuccessStatusCode)
                        {
                            error = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finally
            {
                done = true;
                lock (inFlight)
                {
                    inFlight.Remove(this);
                }
            }
        }

        // The frame loop waits for requests in flight, so a request takes no virtual time.
        internal static void WaitInFlight()
        {
            Task[] tasks;
            lock (inFlight)
            {
                tasks = inFlight.ConvertAll(f => f.task).ToArray();
            }
            if (tasks.Length > 0)
            {
                Task.WaitAll(tasks, TimeSpan.FromSeconds(70));
            }
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        internal HttpContent Content()
        {
            return new FormUrlEncodedContent(fields);
        }
    }

    // The legacy request object: starts at once, done when the answer is in.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpFetch fetch;

        public WWW(string url)
        {
            this.url = url;
            fetch = new HttpFetch(url, "GET", null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            fetch = new HttpFetch(url, "POST", form.Content());
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return fetch.done; }
        }

        /// <summary>
        /// Progress jumps from 0 to 1 when the fetch completes, whereas Unity's WWW reports
        /// fractional progress while downloading.
        /// </summary>
        public float progress
        {
            get { return fetch.done ? 1f : 0f; }
        }

        public override bool keepWaiting
        {
            get { return !fetch.done; }
        }

        public string error
        {
            get { return fetch.done ? fetch.error : null; }
        }

        public byte[] bytes
        {
            get { return fetch.bytes; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(fetch.bytes); }
        }

        // A blank texture (nothing is decoded).
        public Texture2D texture
        {
            get { return new Texture2D(4, 4) { name = url }; }
        }

        public AudioClip GetAudioClipCompressed()
        {
            return new AudioClip { name = url };
        }

        public AudioClip GetAudioClip()
        {
            return GetAudioClip(false, false, AudioType.UNKNOWN);
        }

        /// <summary>
        /// The clip is empty and only named after the URL; the downloaded bytes and all three
        /// arguments are ignored, unlike Unity, which builds the clip from the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return new AudioClip { name = url };
        }

        /// <summary>
        /// Dispose does nothing here, so the request runs on to completion, while Unity's Dispose
        /// aborts a download still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
