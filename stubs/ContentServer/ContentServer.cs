// Stand-in for the game's config and content servers: a plain local HTTP server on 127.0.0.1 serving a
// folder. The WWW stand-in sends https://X.example/path to http://127.0.0.1:<port>/X.example/path, so the
// folder holds one subfolder per host: "/<host>/<path>" is folder/<host>/<path> (query dropped; a path
// ending in '/' or naming a folder serves index.json inside it). Answers carry a content type by
// extension (extensionless files that start with '{' or '[' are JSON) and "Cache-Control: max-age=<N>";
// missing files get 404. Every request is counted and logged as "GET /path -> status".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StubServer
{
    public sealed class ContentServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;
        readonly List<string> log = new List<string>();

        public int Port { get; }
        /// <summary>Sent as Cache-Control max-age; may be changed while running.</summary>
        public int MaxAgeSeconds { get; set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        public int Requests { get { lock (log) return log.Count; } }
        public string[] RequestLog { get { lock (log) return log.ToArray(); } }

        /// <summary>Starts serving folder; port 0 picks a free port.</summary>
        public static ContentServer Start(string folder, int port, int maxAgeSeconds)
        {
            return new ContentServer(folder, port, maxAgeSeconds);
        }

        ContentServer(string folder, int port, int maxAgeSeconds)
        {
            root = Path.GetFullPath(folder);
            MaxAgeSeconds = maxAgeSeconds;
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "ContentServer" }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Answer(context); }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            if (path.EndsWith("/") || Directory.Exists(file))
                file = Path.Combine(file, "index.json");
            HttpListenerResponse response = context.Response;
            bool found = (file + Path.DirectorySeparatorChar).StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
            lock (log) log.Add(context.Request.HttpMethod + " " + path + " -> " + (found ? 200 : 404));
            if (!found)
            {
                response.StatusCode = 404;
                return;
            }
            byte[] body = File.ReadAllBytes(file);
            response.StatusCode = 200;
            response.ContentType = ContentType(file, body);
            response.Headers["Cache-Control"] = "max-age=" + MaxAgeSeconds;
            response.ContentLength64 = body.Length;
            if (context.Request.HttpMethod != "HEAD")
                response.OutputStream.Write(body, 0, body.Length);
        }

        static string ContentType(string file, byte[] body)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json; charset=utf-8";
                case ".csv": return "text/csv";
                case ".txt": return "text/plain; charset=utf-8";
                case ".html": return "text/html; charset=utf-8";
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".mp4": return "video/mp4";
                case "":
                    int i = 0;
                    while (i < body.Length && body[i] <= ' ') i++;
                    return i < body.Length && (body[i] == '{' || body[i] == '[') ? "application/json; charset=utf-8" : "application/octet-stream";
                default: return "application/octet-stream";
            }
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        public void Dispose() { Stop(); }
    }
}
