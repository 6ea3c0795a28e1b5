// Stand-in for UnityEngine.Networking's UnityWebRequest: makes the real HTTP request (System.Net.Http) to the address
// it is given, on a Task, so frames keep running. isDone turns true when the request has finished; the operation that
// SendWebRequest returns turns done at the start of the next frame after that (so a coroutine can yield on it).
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        const int DefaultTimeoutSeconds = 100;

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        volatile bool finished;
        Result outcome = Result.InProgress;
        string errorText;
        long received;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url, string method = kHttpVerbGET, DownloadHandler downloadHandler = null)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());

        public bool isDone => finished;
        public Result result => finished ? outcome : Result.InProgress;
        public string error => finished ? errorText : null;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var address = url != null && !url.Contains("://") ? "http://" + url : url;
            // A timeout of 0 becomes 100 seconds here, while in Unity 0 means no timeout.
            int seconds = timeout > 0 ? timeout : DefaultTimeoutSeconds;
            Task.Run(() => Fetch(address, seconds));
            Engine.Later(Poll);
            return operation;
        }

        async Task Fetch(string address, int seconds)
        {
            try
            {
                using var timer = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
                timer.CancelAfter(TimeSpan.FromSeconds(seconds));
                using var request = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), address);
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timer.Token);
                var body = await response.Content.ReadAsByteArrayAsync(timer.Token);
                // downloadedBytes stays 0 until the whole body is in and then jumps to its length,
                // unlike Unity, where it grows while data arrives.
                Interlocked.Exchange(ref received, body.LongLength);
                if (downloadHandler != null) { downloadHandler.bytes = body; downloadHandler.isDone = true; }
                if (response.IsSuccessStatusCode) outcome = Result.Success;
                else { outcome = Result.ProtocolError; errorText = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                errorText = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                var socket = e.InnerException as System.Net.Sockets.SocketException ?? e as System.Net.Sockets.SocketException;
                errorText = socket?.SocketErrorCode == System.Net.Sockets.SocketError.ConnectionRefused ? "Cannot connect to destination host"
                    : socket != null || e is UriFormatException || e is InvalidOperationException || e is ArgumentException ? "Cannot resolve destination host"
                    : e.InnerException?.Message ?? e.Message;
            }
            finished = true;
        }

        void Poll()
        {
            if (!finished) { Engine.Later(Poll); return; }
            if (outcome != Result.Success) Debug.Log("UnityWebRequest " + url + ": " + errorText);
            operation.Finish();
        }

        public void Abort() { if (!finished) cancel.Cancel(); }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
        }
    }
}
