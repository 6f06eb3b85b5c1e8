// Stand-in for the media server, the cloud API and the plain web hosts: the GET/HEAD answers of
// alerts.example, updates.example, downloads.mediacenter.example, cdn.media.example, and the
// file trees of media-storage.example and mediacloud.example (data/hosts/{host}/...).
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    /// <summary>
    /// Answers the plain web hosts' GET and HEAD requests from the data folder. Four fixed paths
    /// (alert text, version list, package download, changelog) answer on any host,
    /// cdn.media.example gives one placeholder picture for every other path, and other hosts serve
    /// files under hosts/{host}. Each answer is a WebFile of content type, bytes and, for files
    /// only, a fixed Last-Modified; null means nothing is there.
    /// </summary>
    internal class WebFile
    {
        public string ContentType;
        public byte[] Content;
        public DateTimeOffset? LastModified;
    }

    internal class WebHosts
    {
        /// <summary>Fixed, so that files downloaded once stay newer than the server's copy.</summary>
        private static readonly DateTimeOffset FilesLastModified = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);

        private readonly State _state;

        public WebHosts(State state)
        {
            _state = state;
        }

        /// <summary>Null when nothing is there.</summary>
        public WebFile Answer(string host, string path, IQueryCollection query)
        {
            switch (path)
            {
                case "/GlobalAlert":
                    return Text("text/plain; charset=utf-8", File.ReadAllText(_state.FilePath("global-alert.txt")));
                case "/Version/List":
                    var versions = _state.Versions[(string)query["application"] ?? string.Empty] ?? new JArray();
                    return Json(new JObject { ["ErrorCode"] = 0, ["Versions"] = versions.DeepClone() });
                case "/Version/Download":
                    return new WebFile
                    {
                        ContentType = "application/octet-stream",
                        Content = Encoding.UTF8.GetBytes("Stand-in package " + query["application"] + " " + query["platform"] + " " + query["version"] + "\n"),
                    };
                case "/Changelog":
                    // The changes of that application's version, in the culture asked for (else English).
                    var release = _state.Changelog[(string)query["application"] ?? string.Empty]?[(string)query["version"] ?? string.Empty];
                    var changelog = release == null ? null : release[(string)query["culture"] ?? string.Empty] ?? release["en-US"];
                    return changelog == null ? null : Json(changelog);
            }

            if (host == "cdn.media.example")
                return FileAt(_state.FilePath("pictures", "placeholder.png"));

            var relative = Uri.UnescapeDataString(path).TrimStart('/');
            if (relative.Split('/').Any(k => k == ".."))
                return null;
            return FileAt(_state.FilePath("hosts", Path.GetFileName(host), relative));
        }

        private static WebFile Text(string contentType, string text)
        {
            return new WebFile { ContentType = contentType, Content = Encoding.UTF8.GetBytes(text) };
        }

        private static WebFile Json(JToken json)
        {
            return Text("application/json; charset=utf-8", json.ToString(Formatting.None));
        }

        private static WebFile FileAt(string path)
        {
            if (!File.Exists(path))
                return null;
            string type;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xml": type = "application/xml; charset=utf-8"; break;
                case ".mp4": type = "video/mp4"; break;
                case ".png": type = "image/png"; break;
                default: type = "application/octet-stream"; break;
            }
            return new WebFile { ContentType = type, Content = File.ReadAllBytes(path), LastModified = FilesLastModified };
        }
    }
}
