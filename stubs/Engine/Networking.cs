// Stand-in for the game engine's web requests (UnityEngine.Networking) over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        protected byte[] bytes;

        public virtual string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

        internal virtual void Complete(byte[] body, bool success) => bytes = body;

        public void Dispose()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Writes the body to its file, only for a success status.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        public override string text => null;

        internal override void Complete(byte[] body, bool success)
        {
            if (!success) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, body);
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;

        public Texture2D texture
        {
            get
            {
                if (decoded == null && bytes != null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(bytes);
                }
                return decoded;
            }
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no progress, isDone or completed event of its
    /// own.
    /// </summary>
    public class AsyncOperation
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public bool isDone => webRequest.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>Host to "host:port" of this machine, for addresses that the scripts name.</summary>
        public static readonly Dictionary<string, string> hostAliases = new Dictionary<string, string>();
        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private volatile bool done;

        public string url { get; }
        public DownloadHandler downloadHandler { get; set; }
        public float downloadProgress { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;

        public UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandlerBuffer());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        public void Abort() => abort.Cancel();

        /// <summary>
        /// Empty here, so a request in flight keeps running and its handler is not disposed,
        /// whereas Unity's Dispose releases the request and, by default, its download handler.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task Send()
        {
            try
            {
                var uri = new UriBuilder(new Uri(url));
                if (hostAliases.TryGetValue(uri.Host, out string alias))
                    uri = new UriBuilder("http://" + alias + uri.Path + uri.Query);
                using HttpResponseMessage response = await client.GetAsync(uri.Uri, HttpCompletionOption.ResponseHeadersRead, abort.Token);
                responseCode = (long)response.StatusCode;
                isHttpError = responseCode >= 400;
                if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                long length = response.Content.Headers.ContentLength ?? -1;
                using Stream body = await response.Content.ReadAsStreamAsync(abort.Token);
                var buffer = new MemoryStream();
                var chunk = new byte[65536];
                int read;
                while ((read = await body.ReadAsync(chunk, abort.Token)) > 0)
                {
                    buffer.Write(chunk, 0, read);
                    // The body of an error status is not the handler's download, so it adds no progress.
                    if (length > 0 && !isHttpError) downloadProgress = (float)buffer.Length / length;
                }
                downloadHandler?.Complete(buffer.ToArray(), !isHttpError);
                if (!isHttpError) downloadProgress = 1;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = abort.IsCancellationRequested ? "Request aborted" : e.Message;
            }
            // As in the engine, a finished request shows as done from the next frame on.
            Engine.Post(() => done = true);
        }
    }
}
