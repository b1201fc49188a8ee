// Part of the stand-in of the Unity engine (UnityWebRequest), not the engine itself.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;

        public override bool isDone => m_Request.isDone;
    }

    /// <summary>
    /// Reads a file path, a file:// URL or an http(s) URL. Files are read at once; http(s) runs in
    /// the background and isDone turns true when it has finished.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        static readonly HttpClient s_Http = new HttpClient();

        readonly string m_Url;
        Task m_Task;
        volatile bool m_Done;
        Result m_Result = Result.InProgress;
        internal string m_Error;

        UnityWebRequest(string url)
        {
            m_Url = url;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>Seconds before an http(s) request is abandoned; 0 means no limit.</summary>
        public int timeout { get; set; }

        public bool isDone => m_Done;

        public float downloadProgress => m_Done ? 1f : 0f;

        public Result result => m_Result;

        public string error => m_Error;

        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { m_Request = this };
            if (m_Task != null || m_Done) return op;
            Uri uri = null;
            bool isHttp = Uri.TryCreate(m_Url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            if (!isHttp)
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : m_Url;
                // The file is read at once, so isDone is already true when SendWebRequest returns;
                // in Unity the request finishes asynchronously on a later frame.
                try { Finish(File.ReadAllBytes(path), Result.Success, null); }
                catch (Exception e) { Finish(null, Result.ConnectionError, "Cannot connect to destination host: " + e.Message); }
                return op;
            }
            int seconds = timeout;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    using var cts = seconds > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(seconds)) : new System.Threading.CancellationTokenSource();
                    using HttpResponseMessage resp = await s_Http.GetAsync(uri, cts.Token);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                    if (resp.IsSuccessStatusCode) Finish(body, Result.Success, null);
                    else Finish(body, Result.ProtocolError, "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
                }
                catch (OperationCanceledException) { Finish(null, Result.ConnectionError, "Request timeout"); }
                catch (Exception e) { Finish(null, Result.ConnectionError, "Cannot connect to destination host: " + e.Message); }
            });
            return op;
        }

        void Finish(byte[] data, Result r, string error)
        {
            if (downloadHandler != null) downloadHandler.m_Data = data;
            m_Result = r;
            m_Error = error;
            m_Done = true;
        }

        /// <summary>
        /// Does nothing in this stub, so a running http(s) task keeps going; Unity's Dispose
        /// releases the request's resources.
        /// </summary>
        public void Dispose() { }
    }
}
