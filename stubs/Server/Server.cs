// Stand-in for the media server, the cloud API and the plain web hosts that the application
// reaches: one small web server answering from its own data folder and keeping what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1: the media server port (http), 80 (http) and 443 (https, with the
    /// certificate made by setup-hosts.sh) for the host names the code uses. POST
    /// /api/1.2/{Function} answers the API; GET and HEAD answer the plain hosts.
    /// </summary>
    public partial class Server
    {
        private const string ApiPrefix = "/api/1.2/";

        private readonly object _lock = new object();
        private readonly Dictionary<string, List<string>> _received = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _receivedUrls = new List<string>();
        private WebApplication _app;
        private Api _api;
        private WebHosts _hosts;

        /// <summary>The folder of this project (its data and cert folders), known at build time.</summary>
        public static string ProjectFolder
        {
            get
            {
                var folder = typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .Where(k => k.Key == "ServerStandInFolder").Select(k => k.Value).FirstOrDefault();
                return folder ?? AppContext.BaseDirectory;
            }
        }

        public static string DefaultDataFolder { get { return Path.Combine(ProjectFolder, "data"); } }

        /// <summary>Where setup-hosts.sh writes server.crt and server.key.</summary>
        public static string DefaultCertificateFolder { get { return Path.Combine(ProjectFolder, "cert"); } }

        /// <summary>The media server's port, the one the configuration's Port holds (0: none).</summary>
        public int MediaServerPort { get; set; } = 8585;

        public int HttpPort { get; set; } = 80;

        /// <summary>0, or no certificate in CertificateFolder: no https listener.</summary>
        public int HttpsPort { get; set; } = 443;

        /// <summary>The player's remote-control port (Press), 8990 in the code; 0: not listened on,
        /// since the application's own remote-control API may hold that port.</summary>
        public int RemoteControlPort { get; set; }

        public string CertificateFolder { get; set; } = DefaultCertificateFolder;

        /// <summary>The rate, in bytes a second, at which the plain hosts send a file, as over a
        /// slow link (0: at once).</summary>
        public int WebHostBytesPerSecond { get; set; }

        public void Start(string dataFolder)
        {
            if (_app != null)
                throw new InvalidOperationException("Already started.");

            var state = new State(dataFolder ?? DefaultDataFolder);
            _api = new Api(state);
            _hosts = new WebHosts(state);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = state.DataFolder });
            builder.Logging.ClearProviders();
            var certificate = LoadCertificate();
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                foreach (var port in new[] { MediaServerPort, HttpPort, RemoteControlPort }.Where(k => k > 0).Distinct())
                    kestrel.Listen(IPAddress.Loopback, port);
                if (HttpsPort > 0 && certificate != null)
                    kestrel.Listen(IPAddress.Loopback, HttpsPort, listen => listen.UseHttps(certificate));
            });

            var app = builder.Build();
            app.Run(HandleAsync);
            app.StartAsync().GetAwaiter().GetResult();
            _app = app;
        }

        public void Stop()
        {
            var app = _app;
            _app = null;
            if (app == null)
                return;
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown()
        {
            if (_app != null)
                _app.WaitForShutdown();
        }

        /// <summary>The JSON bodies posted to that function, oldest first.</summary>
        public IReadOnlyList<string> Received(string function)
        {
            lock (_lock)
            {
                List<string> list;
                return _received.TryGetValue(function, out list) ? list.ToArray() : new string[0];
            }
        }

        /// <summary>The GET and HEAD requests to the plain hosts, as "GET http://host/path?query".</summary>
        public IReadOnlyList<string> ReceivedUrls()
        {
            lock (_lock)
                return _receivedUrls.ToArray();
        }

        public void ClearReceived()
        {
            lock (_lock)
            {
                _received.Clear();
                _receivedUrls.Clear();
            }
        }

        /// <summary>The collection as it is now (after the changes the requests made), as JSON.</summary>
        public JObject FindMedia(Guid id) { return _api.State.Read(s => (JObject)s.FindMedia(id)?.DeepClone()); }

        public JObject FindMenu(Guid id) { return _api.State.Read(s => (JObject)s.FindMenu(id)?.DeepClone()); }

        public JObject FindButton(Guid id) { return _api.State.Read(s => (JObject)s.FindButtons(id).FirstOrDefault()?.DeepClone()); }

        private X509Certificate2 LoadCertificate()
        {
            var crt = Path.Combine(CertificateFolder, "server.crt");
            var key = Path.Combine(CertificateFolder, "server.key");
            if (HttpsPort <= 0)
                return null;
            if (!File.Exists(crt) || !File.Exists(key))
            {
                Console.Error.WriteLine("Server stand-in: no certificate in " + CertificateFolder + " (run setup-hosts.sh); https is off.");
                return null;
            }
            return X509Certificate2.CreateFromPemFile(crt, key);
        }

        private async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            var path = request.Path.Value ?? "/";
            if (Unreachable(request.Host.Host))
            {
                context.Abort();
                return;
            }

            if (HttpMethods.IsPost(request.Method) && path.StartsWith(ApiPrefix, StringComparison.OrdinalIgnoreCase))
            {
                var function = path.Substring(ApiPrefix.Length).Trim('/');
                string body;
                using (var reader = new StreamReader(request.Body, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                lock (_lock)
                {
                    List<string> list;
                    if (!_received.TryGetValue(function, out list))
                        _received[function] = list = new List<string>();
                    list.Add(body);
                }
                if (Refuses(request.Host.Host))
                {
                    context.Response.StatusCode = 503;
                    return;
                }

                JObject json;
                try
                {
                    json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                }
                catch (JsonException)
                {
                    context.Response.StatusCode = 400;
                    return;
                }

                var answer = _api.Answer(function, json);
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                await WriteAsync(context, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)), null);
                return;
            }

            if (!HttpMethods.IsGet(request.Method) && !HttpMethods.IsHead(request.Method))
            {
                context.Response.StatusCode = 405;
                return;
            }

            lock (_lock)
                _receivedUrls.Add(request.Method + " " + request.Scheme + "://" + request.Host + path + request.QueryString);

            var file = _hosts.Answer(request.Host.Host.ToLowerInvariant(), path, request.Query);
            if (file == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            await WriteAsync(context, file.ContentType, file.Content, file.LastModified, WebHostBytesPerSecond);
        }

        private static async Task WriteAsync(HttpContext context, string contentType, byte[] content, DateTimeOffset? lastModified, int bytesPerSecond = 0)
        {
            var response = context.Response;
            response.ContentType = contentType;
            response.ContentLength = content.Length;
            if (lastModified.HasValue)
                response.Headers["Last-Modified"] = lastModified.Value.ToUniversalTime().ToString("r");
            if (HttpMethods.IsHead(context.Request.Method))
                return;
            // A tenth of the rate every tenth of a second.
            var chunk = bytesPerSecond > 0 ? Math.Max(1, bytesPerSecond / 10) : content.Length;
            for (var sent = 0; sent < content.Length; sent += chunk)
            {
                if (sent > 0)
                    await Task.Delay(100);
                await response.Body.WriteAsync(content, sent, Math.Min(chunk, content.Length - sent));
                await response.Body.FlushAsync();
            }
        }
    }
}
