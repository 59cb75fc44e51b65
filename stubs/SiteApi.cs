// Stand-in for the site API server: issues tokens to known app ids, lets them expire, and answers
// a request by echoing what it received with the path and the caller's app id. JSON over POST:
// /token {appId} -> {code:0, data:token} or {code:1, msg}; any other path {..., token} ->
// {code:0, data:{..., path, appId}} or {code:401, msg} for an expired or unknown token.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SiteApi
{
    public sealed class SiteApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly TimeSpan _tokenLifetime;
        private readonly string[] _appIds;
        private readonly Dictionary<string, (string AppId, DateTime Expires)> _tokens = new Dictionary<string, (string, DateTime)>();

        /// <summary>
        /// Listens on 127.0.0.1 at a free port until disposed.
        /// </summary>
        public SiteApiServer(TimeSpan tokenLifetime, params string[] appIds)
        {
            _tokenLifetime = tokenLifetime;
            _appIds = appIds;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                JObject req;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    req = JObject.Parse(reader.ReadToEnd());
                }
                var path = context.Request.Url.AbsolutePath;
                var answer = Encoding.UTF8.GetBytes((path == "/token" ? IssueToken(req) : Answer(path, req)).ToString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private JObject IssueToken(JObject req)
        {
            var appId = (string)req["appId"];
            if (Array.IndexOf(_appIds, appId) < 0) return new JObject { ["code"] = 1, ["msg"] = "unknown appId: " + appId };
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = (appId, DateTime.UtcNow + _tokenLifetime);
            return new JObject { ["code"] = 0, ["msg"] = "ok", ["data"] = token };
        }

        private JObject Answer(string path, JObject req)
        {
            var token = (string)req["token"] ?? "";
            if (!_tokens.TryGetValue(token, out var issued) || issued.Expires < DateTime.UtcNow) return new JObject { ["code"] = 401, ["msg"] = "token expired" };
            req.Remove("token");
            req["path"] = path;
            req["appId"] = issued.AppId;
            return new JObject { ["code"] = 0, ["msg"] = "ok", ["data"] = req };
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
