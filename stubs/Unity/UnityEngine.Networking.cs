// Stand-in for UnityEngine.Networking.UnityWebRequest: http(s) through HttpClient, file URIs from
// disk. The frame loop waits a little real time on outstanding requests (EngineHost.TrackIo).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone => request.isDone;
        public override float progress => request.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Uri uri;
        Task task;
        long total = -1, received;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public int timeout;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public string url => uri.ToString();

        UnityWebRequest(Uri uri) { this.uri = uri; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new Uri(uri, UriKind.RelativeOrAbsolute));
        public static UnityWebRequest Get(Uri uri) => new UnityWebRequest(uri);

        public bool isDone => task != null && task.IsCompleted;
        public float downloadProgress => isDone ? 1f : total > 0 ? (float)received / total : 0f;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns a new operation over the same request and sends nothing more.
            // Unity throws when a request is sent twice.
            if (task == null)
            {
                task = uri.IsAbsoluteUri && uri.IsFile ? Task.Run(() => ReadFile()) : Fetch();
                EngineHost.TrackIo(() => isDone);
            }
            return new UnityWebRequestAsyncOperation { request = this };
        }

        void ReadFile()
        {
            try { downloadHandler.bytes = File.ReadAllBytes(uri.LocalPath); responseCode = 200; }
            catch (Exception e) { isNetworkError = true; error = e.Message; }
        }

        async Task Fetch()
        {
            try
            {
                // A timeout of 0 falls back to 100 seconds in this stub. In Unity, 0 means the
                // request never times out.
                using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100)))
                using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    responseCode = (long)response.StatusCode;
                    total = response.Content.Headers.ContentLength ?? -1;
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    using (var memory = new MemoryStream())
                    {
                        var buffer = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0) { memory.Write(buffer, 0, n); received += n; }
                        downloadHandler.bytes = memory.ToArray();
                    }
                    if (!response.IsSuccessStatusCode) { isHttpError = true; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        public void Dispose() { }
    }
}
