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
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            fetch = new HttpFetch(url, method, null, null);
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.doneCheck = () => fetch.done;
            if (downloadHandler != null)
            {
                downloadHandler.request = this;
            }
            return op;
        }

        public bool isDone
        {
            get { return fetch != null && fetch.done; }
        }

        public string error
        {
            get { return isDone ? fetch.error : null; }
        }

        public long responseCode
        {
            get { return isDone ? fetch.responseCode : 0; }
        }

        internal byte[] Bytes
        {
            get { return isDone ? fetch.bytes : new byte[0]; }
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        internal UnityWebRequest request;

        public byte[] data
        {
            get { return request == null ? new byte[0] : request.Bytes; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(data); }
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        // A blank clip named after the request, or null when the request failed.
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (!www.isDone || www.error != null)
            {
                return null;
            }
            return new AudioClip { name = www.url };
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }
}
