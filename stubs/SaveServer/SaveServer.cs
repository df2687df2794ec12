// Stand-in for the game's server (save upload, locale download): a small HTTP server on 127.0.0.1 at a
// free port. POST <Url>save?user_id=ID stores the body as that user's save, GET returns it (404 if none);
// GET <Url>locale/<file> serves Locales[file] (e.g. LocaleRussian.xml). The game finds it through the
// SAVE_LINK setting, which SaveLink gives.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SaveServer
{
    public class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        public readonly ConcurrentDictionary<string, string> Saves = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentDictionary<string, string> Locales = new ConcurrentDictionary<string, string>();

        public string Url { get; }

        /// <summary>The upload address the game's SAVE_LINK setting takes.</summary>
        public string SaveLink => Url + "save";

        public Server()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception) { return; }

            var req = ctx.Request;
            string body = null;
            var path = req.Url.AbsolutePath;
            if (path == "/save" && req.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    Saves[req.QueryString["user_id"] ?? ""] = reader.ReadToEnd();
                body = "";
            }
            else if (path == "/save")
                Saves.TryGetValue(req.QueryString["user_id"] ?? "", out body);
            else if (path.StartsWith("/locale/"))
                Locales.TryGetValue(path.Substring("/locale/".Length), out body);

            ctx.Response.StatusCode = body == null ? 404 : 200;
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose() => _listener.Close();
    }
}
