// Stand-in for the servers the app talks to: the DataCtrl backend and its static files (gen A, gen B/C
// ServerMessManager), the partner portal (JalvoriaServerManager, SYServerManager), the video gateway
// (SYVideoUpload), the Agora cloud recording REST API (VideoRecording) and the Agora channels that the engine
// stand-in joins (Channel.cs). One loopback HTTP server that keeps state in memory and uploaded files under a
// data folder; seed data comes from seed.json beside it.
// Start: dotnet run --project stubs/Server -- --port 8080 [--data DIR]; in-process: Server.Start(port).
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace StubServer
{
    public sealed class ServerHost
    {
        internal WebApplication App;
        public string BaseUrl { get; internal set; }
        public int Port { get; internal set; }
        public Store Store { get; internal set; }

        public void Stop()
        {
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
            if (Store.TempDir && Directory.Exists(Store.DataDir)) Directory.Delete(Store.DataDir, true);
        }
    }

    public static class Server
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            ServerHost host = Start(port, data);
            Console.WriteLine("Stub server on " + host.BaseUrl + " (data " + host.Store.DataDir + "), Ctrl+C to stop");
            var done = new ManualResetEventSlim();
            host.App.Lifetime.ApplicationStopping.Register(done.Set);
            done.Wait();
            host.Stop();
        }

        /// <summary>Starts on 127.0.0.1:port (0 picks a free port). dataDir holds uploads; null makes a temp folder.</summary>
        public static ServerHost Start(int port, string dataDir = null)
        {
            var store = new Store(dataDir);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Limits.MaxRequestBodySize = 200 * 1024 * 1024;
            });
            var app = builder.Build();
            var routes = new Router(store);
            app.Run(ctx => routes.Handle(ctx));
            app.StartAsync().GetAwaiter().GetResult();
            string url = app.Services.GetService(typeof(IServer)) is IServer s
                ? s.Features.Get<IServerAddressesFeature>().Addresses.First() : "http://127.0.0.1:" + port;
            var host = new ServerHost { App = app, Store = store, BaseUrl = url.Replace("localhost", "127.0.0.1").TrimEnd('/') };
            host.Port = new Uri(host.BaseUrl).Port;
            return host;
        }
    }

    /// <summary>One request: query, form fields, uploaded files and raw body, whatever the client sent.</summary>
    public sealed class Req
    {
        public HttpContext Ctx;
        public string Path;
        public string Method;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<(string Field, string FileName, byte[] Data)> Files = new List<(string, string, byte[])>();
        public string Body = "";

        /// <summary>A parameter from the form, else the query, else "".</summary>
        public string P(string key)
        {
            string v;
            if (Form.TryGetValue(key, out v) || Query.TryGetValue(key, out v)) return v ?? "";
            return "";
        }

        public string Header(string name)
        {
            return Ctx.Request.Headers.TryGetValue(name, out var v) ? v.ToString() : null;
        }

        public string Host
        {
            get { return "http://" + Ctx.Request.Host.Value; }
        }

        public static async Task<Req> Read(HttpContext ctx)
        {
            var r = new Req { Ctx = ctx, Path = ctx.Request.Path.Value ?? "/", Method = ctx.Request.Method };
            foreach (var q in ctx.Request.Query) r.Query[q.Key] = q.Value.ToString();
            var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            byte[] body = ms.ToArray();
            string type = ctx.Request.ContentType ?? "";
            Match b = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
            if (type.Contains("multipart/form-data") && b.Success)
            {
                r.ParseMultipart(body, b.Groups[1].Value.Trim());
            }
            else
            {
                r.Body = Encoding.UTF8.GetString(body);
                if (type.Contains("x-www-form-urlencoded") || (r.Method == "POST" && !r.Body.TrimStart().StartsWith("{") && r.Body.Contains("=")))
                {
                    foreach (string pair in r.Body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        int i = pair.IndexOf('=');
                        string k = i < 0 ? pair : pair.Substring(0, i);
                        string v = i < 0 ? "" : pair.Substring(i + 1);
                        r.Form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
                    }
                }
            }
            return r;
        }

        // Lenient multipart reader: the clients build some bodies by hand (trailing ';', no final CRLF).
        private void ParseMultipart(byte[] body, string boundary)
        {
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
            var starts = new List<int>();
            for (int i = IndexOf(body, delim, 0); i >= 0; i = IndexOf(body, delim, i + delim.Length)) starts.Add(i);
            for (int n = 0; n + 1 < starts.Count; n++)
            {
                int from = starts[n] + delim.Length, to = starts[n + 1];
                int head = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), from);
                if (head < 0 || head > to) continue;
                string headers = Encoding.UTF8.GetString(body, from, head - from);
                int dataStart = head + 4, dataEnd = to;
                if (dataEnd - 2 >= dataStart && body[dataEnd - 2] == '\r' && body[dataEnd - 1] == '\n') dataEnd -= 2;
                byte[] data = body.AsSpan(dataStart, dataEnd - dataStart).ToArray();
                string name = Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value;
                Match file = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (file.Success) Files.Add((name, file.Groups[1].Value, data));
                else Form[name] = Encoding.UTF8.GetString(data);
            }
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            int i = hay.AsSpan(from).IndexOf(needle);
            return i < 0 ? -1 : i + from;
        }
    }

    /// <summary>A reply: status, content type and body.</summary>
    public sealed class Res
    {
        public int Status = 200;
        public string Type = "application/json; charset=utf-8";
        public byte[] Data;

        public static Res Json(object o, int status = 200)
        {
            return new Res { Status = status, Data = Encoding.UTF8.GetBytes(o is string s ? s : JsonConvert.SerializeObject(o)) };
        }

        public static Res Text(string text, int status = 200)
        {
            return new Res { Status = status, Type = "text/plain; charset=utf-8", Data = Encoding.UTF8.GetBytes(text) };
        }
    }

    /// <summary>Sends each path to its part: DataCtrl, portal, video gateway, recording API, or static files.</summary>
    public sealed class Router
    {
        private readonly Store _store;
        private readonly DataCtrl _dataCtrl;
        private readonly Portal _portal;
        private readonly Gateway _gateway;
        private readonly Channel _channel = new Channel();

        public Router(Store store)
        {
            _store = store;
            _dataCtrl = new DataCtrl(store);
            _portal = new Portal(store);
            _gateway = new Gateway(store);
        }

        public async Task Handle(HttpContext ctx)
        {
            Req req = await Req.Read(ctx);
            Res res;
            try
            {
                lock (_store)
                {
                    res = Route(req);
                }
            }
            catch (Exception e)
            {
                res = Res.Text("server error: " + e.Message, 500);
            }
            if (_store.Log) Console.WriteLine(req.Method + " " + req.Path + ctx.Request.QueryString + " -> " + res.Status);
            ctx.Response.StatusCode = res.Status;
            ctx.Response.ContentType = res.Type;
            await ctx.Response.Body.WriteAsync(res.Data ?? Array.Empty<byte>());
        }

        private Res Route(Req req)
        {
            string p = req.Path;
            const string dataCtrl = "/InterfaceManage/DataCtrl/";
            if (p.StartsWith(dataCtrl, StringComparison.OrdinalIgnoreCase)) return _dataCtrl.Handle(req, p.Substring(dataCtrl.Length));
            if (p.StartsWith("/MaterialManage/MaterialItemsData/", StringComparison.OrdinalIgnoreCase)) return _dataCtrl.Handle(req, p.Substring(p.LastIndexOf('/') + 1));
            if (p.StartsWith("/external/")) return _portal.Handle(req, p.Substring("/external".Length));
            if (p.StartsWith("/gateway/") || p.StartsWith("/video/")) return _gateway.Handle(req);
            if (p.StartsWith("/v1/apps/")) return _gateway.Recording(req);
            if (p.StartsWith("/agora/")) return _channel.Handle(req, p.Substring("/agora/".Length));
            if (p.StartsWith("/media/")) return _store.ServeFile("/video/files/" + p.Substring("/media/".Length));
            return _store.ServeFile(p);
        }
    }
}
