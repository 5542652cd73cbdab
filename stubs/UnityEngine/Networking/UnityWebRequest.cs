// Stands in for UnityEngine.Networking: UnityWebRequest and its audio download handler, over real HTTP and file://.
using System;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        HttpFetch fetch;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Only stored: the request here never reads it, while Unity routes the response into it.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            fetch = new HttpFetch(url, method, null);
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.doneCheck = () => fetch.done;
            return op;
        }

        public bool isDone
        {
            get { return fetch != null && fetch.done; }
        }

        internal byte[] bytes
        {
            get { return isDone ? fetch.bytes : null; }
        }

        public string error
        {
            get { return isDone ? fetch.error : null; }
        }

        /// <summary>
        /// Releases nothing here, while Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        // A blank clip named after the request, or null when the request failed.
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (!www.isDone || www.error != null)
            {
                return null;
            }
            return new AudioClip { name = www.url, length = AudioClip.WavLength(www.bytes) };
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
        }
    }
}
