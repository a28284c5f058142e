// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest and its download handlers): real HTTP and file:// reads (engine stand-in, not the real engine).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        long received, total = -1;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        // Bytes received over Content-Length (or the file size); 0 while the size is unknown, 1 when done.
        public float downloadProgress
        {
            get
            {
                long t = Interlocked.Read(ref total);
                return isDone ? 1 : t > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / t) : 0;
            }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD", null);

        // Runs off the loop thread; the results land in the loop's next frame (its SynchronizationContext).
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            operation = new UnityWebRequestAsyncOperation(this);
            SynchronizationContext loop = SynchronizationContext.Current;
            Task.Run(Fetch).ContinueWith(t =>
            {
                (byte[] data, long code, string fail) = t.IsCompletedSuccessfully ? t.Result : (null, 0L, "Request aborted");
                // With no SynchronizationContext at send time, Finish runs on a thread-pool
                // thread, so isDone and the results change off the loop thread; Unity applies them
                // on the main thread.
                if (loop != null)
                    loop.Post(_ => Finish(data, code, fail), null);
                else
                    Finish(data, code, fail);
            });
            return operation;
        }

        async Task<(byte[], long, string)> Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    using FileStream file = File.OpenRead(uri.LocalPath);
                    return (await Read(file, file.Length), 200, null);
                }
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                using HttpResponseMessage response = await http.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                using Stream body = await response.Content.ReadAsStreamAsync(cancel.Token);
                byte[] data = await Read(body, response.Content.Headers.ContentLength ?? -1);
                long code = (long)response.StatusCode;
                return (data, code, code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null);
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                return (null, 0, "Request aborted");
            }
            catch (UriFormatException)
            {
                return (null, 0, "Malformed URL");
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UnauthorizedAccessException || e is TaskCanceledException)
            {
                // HttpClient's own timeout, 100 seconds by default, ends up here as a
                // TaskCanceledException and reads as a connection failure; Unity's timeout
                // defaults to 0, which means none.
                return (null, 0, "Cannot connect to destination host");
            }
        }

        async Task<byte[]> Read(Stream s, long length)
        {
            Interlocked.Exchange(ref total, length);
            var buffer = new byte[64 * 1024];
            var all = new MemoryStream();
            int n;
            while ((n = await s.ReadAsync(buffer, cancel.Token)) > 0)
            {
                all.Write(buffer, 0, n);
                Interlocked.Add(ref received, n);
                operation.progress = downloadProgress;
            }
            return all.ToArray();
        }

        void Finish(byte[] data, long code, string fail)
        {
            responseCode = code;
            isNetworkError = code == 0;
            error = fail;
            downloadHandler?.Receive(data, fail == null);
            isDone = true;
            operation.Complete();
        }

        public void Dispose() => cancel.Cancel();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] bytes, bool ok) => data = bytes;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes, bool ok)
        {
            base.Receive(bytes, ok);
            var t = new Texture2D(2, 2);
            texture = ok && t.LoadImage(bytes) ? t : null;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string bundleName;
        AssetBundle bundle;

        /// <summary>
        /// This constructor is internal and takes a bundle name; Unity's public constructors take
        /// the URL and a CRC.
        /// </summary>
        internal DownloadHandlerAssetBundle(string bundleName) { this.bundleName = bundleName; }

        internal override void Receive(byte[] bytes, bool ok)
        {
            base.Receive(bytes, ok);
            bundle = ok ? AssetBundle.FromBytes(bytes, bundleName) : null;
        }

        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.bundle;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            string name = Path.GetFileNameWithoutExtension(Uri.TryCreate(uri, UriKind.Absolute, out Uri u) ? u.LocalPath : uri);
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(name));
        }
    }
}
