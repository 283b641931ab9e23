// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, UploadHandlerRaw,
// DownloadHandlerBuffer): a real HTTP request made with System.Net on a background thread; a coroutine
// that yields SendWebRequest() resumes once the answer (or the failure) is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends one HTTP request with System.Net on a background thread: SendWebRequest starts Run,
    /// which fills responseCode, the download handler's data and error. Run then sets the volatile
    /// done flag that the returned operation's isDone reads.
    /// </summary>
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        /// <summary>
        /// text always decodes data as UTF-8, whereas Unity takes the charset from the response's
        /// Content-Type and only falls back to UTF-8.
        /// </summary>
        public byte[] data { get; internal set; }
        /// <summary>The body as UTF-8 text.</summary>
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;
        HttpWebRequest current;

        readonly string url, method;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds before the request fails as a network error; 0 waits without limit.</summary>
        public int timeout { get; set; }

        public bool isDone => done;
        /// <summary>No answer: the host could not be reached, the connection failed or timed out.</summary>
        public bool isNetworkError { get; private set; }
        /// <summary>An answer with a status of 400 or more.</summary>
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// Each call starts a new thread and request, whereas Unity throws
        /// InvalidOperationException when a request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            new Thread(Run) { IsBackground = true, Name = "UnityWebRequest " + url }.Start();
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        void Run()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                current = request;
                request.Method = method;
                request.Timeout = request.ReadWriteTimeout = timeout > 0 ? timeout * 1000 : Timeout.Infinite;
                if (uploadHandler?.contentType != null) request.ContentType = uploadHandler.contentType;
                foreach (var h in headers)
                {
                    switch (h.Key.ToLowerInvariant())
                    {
                        case "content-type": request.ContentType = h.Value; break;
                        case "accept": request.Accept = h.Value; break;
                        case "user-agent": request.UserAgent = h.Value; break;
                        default: request.Headers[h.Key] = h.Value; break;
                    }
                }
                if (uploadHandler?.data != null)
                {
                    request.ContentLength = uploadHandler.data.Length;
                    using (var body = request.GetRequestStream()) body.Write(uploadHandler.data, 0, uploadHandler.data.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; }
                using (response)
                {
                    responseCode = (long)response.StatusCode;
                    var buffer = new MemoryStream();
                    using (var stream = response.GetResponseStream()) stream.CopyTo(buffer);
                    if (downloadHandler != null) downloadHandler.data = buffer.ToArray();
                    if (responseCode >= 400)
                        error = string.Format("HTTP/1.1 {0} {1}", responseCode, response.StatusDescription);
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                responseCode = 0;
                error = e is WebException we && we.Status == WebExceptionStatus.Timeout ? "Request timeout"
                    : e is WebException we2 && we2.Status == WebExceptionStatus.RequestCanceled ? "Request aborted"
                    : "Cannot connect to destination host: " + e.Message;
            }
            finally
            {
                current = null;
                done = true;
            }
        }

        /// <summary>Stops a request still under way (it ends as a network error).</summary>
        public void Dispose() => current?.Abort();
    }
}
