// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http, run on a worker task
// that the coroutine polls through isDone; file:// URLs (and plain rooted paths) read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cancel;
        volatile bool done;
        bool sent;
        bool aborted;
        float downloadFraction;
        byte[] body;
        internal string statusLine;
        float uploadFraction;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return done && !isNetworkError && responseCode >= 400; } }
        public bool isDone { get { return done; } }
        public float downloadProgress { get { return done ? 1f : (sent ? downloadFraction : -1f); } }
        public float uploadProgress { get { return done ? 1f : (sent ? uploadFraction : -1f); } }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                byte[] data = formData.data;
                if (data.Length > 0)
                {
                    request.uploadHandler = new UploadHandlerRaw(data);
                }
                foreach (var header in formData.headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }
            return request;
        }

        public static string EscapeURL(string s)
        {
            return s == null ? null : HttpUtility.UrlEncode(s, System.Text.Encoding.UTF8);
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : HttpUtility.UrlDecode(s, System.Text.Encoding.UTF8);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            }
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            }
            requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return responseHeaders != null && responseHeaders.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return responseHeaders;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin another request");
            }
            sent = true;
            cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            Interlocked.Increment(ref Host.PendingIO);
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort()
        {
            if (sent && !done)
            {
                aborted = true;
                cancel.Cancel();
            }
        }

        /// <summary>
        /// Unity's Dispose also disposes the download and upload handlers by default. Here it only
        /// aborts a request that is still running and leaves the handlers as they are.
        /// </summary>
        public void Dispose()
        {
            Abort();
        }

        async Task Run()
        {
            try
            {
                string localPath = LocalPath(url);
                if (localPath != null)
                {
                    ReadFile(localPath);
                }
                else
                {
                    await Fetch(cancel.Token);
                }
            }
            catch (OperationCanceledException)
            {
                Fail(aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                Fail(socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain
                    || socket.SocketErrorCode == SocketError.NoData) ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException || e is NotSupportedException)
            {
                Fail("Malformed URL");
            }
            catch (Exception e)
            {
                Fail("Unknown Error: " + e.Message);
            }
            finally
            {
                uploadFraction = 1f;
                // the handler sees the body only once the result is known
                if (downloadHandler != null)
                {
                    downloadHandler.Receive(body ?? new byte[0]);
                }
                done = true;
                Interlocked.Decrement(ref Host.PendingIO);
            }
        }

        void Fail(string message)
        {
            error = message;
            isNetworkError = true;
        }

        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(7));
                while (path.StartsWith("//"))
                {
                    path = path.Substring(1);
                }
                // file:///C:/x on Windows
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
                return path;
            }
            return url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url) ? url : null;
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                Fail("Cannot connect to destination host");
                return;
            }
            body = File.ReadAllBytes(path);
            downloadFraction = 1f;
        }

        async Task Fetch(CancellationToken token)
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
            byte[] upload = uploadHandler != null ? uploadHandler.data : null;
            if (upload != null)
            {
                message.Content = new ByteArrayContent(upload);
                string type = (requestHeaders.TryGetValue("Content-Type", out string set) ? set : uploadHandler.contentType) ?? "application/octet-stream";
                message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var header in requestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
            {
                uploadFraction = 1f;
                responseCode = (long)response.StatusCode;
                statusLine = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var header in response.Headers)
                {
                    headers[header.Key] = string.Join(", ", header.Value);
                }
                foreach (var header in response.Content.Headers)
                {
                    headers[header.Key] = string.Join(", ", header.Value);
                }
                responseHeaders = headers;
                long? length = response.Content.Headers.ContentLength;
                var buffer = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                {
                    var chunk = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
                    {
                        buffer.Write(chunk, 0, read);
                        if (length > 0)
                        {
                            downloadFraction = Math.Min(1f, (float)buffer.Length / length.Value);
                        }
                    }
                }
                body = buffer.ToArray();
                if (responseCode >= 400)
                {
                    error = statusLine;
                }
            }
        }
    }

    // The AsyncOperation a coroutine yields on: done when the request is.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public override bool isDone
        {
            get { return webRequest.isDone; }
        }

        public override float progress
        {
            get { return webRequest.isDone ? 1f : Math.Max(0f, webRequest.downloadProgress); }
        }
    }
}
