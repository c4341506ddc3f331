// Stand-in for UnityEngine.WWW and WWWForm: real HTTP requests (System.Net.Http) run in the background; a coroutine
// yields the WWW until the request is done. Hosts ending in ".example" go to the local stand-in server instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> m_Fields = new List<string>();

        public void AddField(string fieldName, string value) { m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }

        /// <summary>The url-encoded form body.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields)); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>"host:port" of the local server that answers for every host ending in ".example"; null sends
        /// those requests unchanged. Defaults to the STUB_SERVER environment variable.</summary>
        public static string ExampleServer = Environment.GetEnvironmentVariable("STUB_SERVER");

        static readonly HttpClient s_Client = new HttpClient();

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        readonly ManualResetEventSlim m_Finished = new ManualResetEventSlim();
        readonly int m_StartFrame = Time.frameCount;
        byte[] m_Bytes = new byte[0];
        string m_Charset;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        /// <summary>GET without post data, POST with it.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            if (!Engine.Online)
            {
                Finish("offline");
                return;
            }
            Uri target;
            if (!Uri.TryCreate(Redirect(url), UriKind.Absolute, out target))
            {
                Finish("malformed URL");
                return;
            }
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task.Run(() => Send(request));
        }

        /// <summary>The url actually requested: ".example" hosts are sent to ExampleServer/host/path?query.</summary>
        public static string Redirect(string url)
        {
            Uri u;
            if (ExampleServer == null || !Uri.TryCreate(url, UriKind.Absolute, out u) || !u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                return url;
            return "http://" + ExampleServer + "/" + u.Host + u.PathAndQuery;
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    var headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_Charset = response.Content.Headers.ContentType != null ? response.Content.Headers.ContentType.CharSet : null;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    responseHeaders = headers;
                    Finish(response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Finish(e is OperationCanceledException ? "aborted" : e.GetBaseException().Message);
            }
        }

        void Finish(string err)
        {
            error = err;
            m_Done = true;
            m_Finished.Set();
        }

        public string url { get; private set; }
        public string error { get; private set; }
        /// <summary>Response headers with upper-case names, plus "STATUS" holding the status line.</summary>
        public Dictionary<string, string> responseHeaders { get; private set; }
        public byte[] bytes { get { return m_Bytes; } }

        /// <summary>The body decoded by the response charset (UTF-8 when none is given; a byte order mark wins).</summary>
        public string text
        {
            get
            {
                Encoding enc = Encoding.UTF8;
                try { if (!string.IsNullOrEmpty(m_Charset)) enc = Encoding.GetEncoding(m_Charset.Trim('"')); }
                catch (ArgumentException) { }
                using (var reader = new StreamReader(new MemoryStream(m_Bytes), enc, true)) return reader.ReadToEnd();
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(m_Bytes); }

        /// <summary>As in Unity, a request is not done in the frame it was made. Frames run faster than real time here, so
        /// on a later frame a yielded request holds the frame until it finishes (at most WaitMs): a coroutine resumes on
        /// the first frame after its yield, whatever the network's speed.</summary>
        public override bool keepWaiting { get { if (Time.frameCount == m_StartFrame) return true; if (!m_Done) m_Finished.Wait(WaitMs); return !m_Done; } }

        public static int WaitMs = 5000;

        /// <summary>Aborts a request still running.</summary>
        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}
