// Stand-in for the Android TV player and its Java plugins: the media work the player does,
// handed on to Debian's MediaInfo (firmware XML, Java media JSON) and the OpenSubtitles file hash.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DeviceStandIn
{
    public static class MediaProbe
    {
        /// <summary>
        /// The firmware's MediaInfo XML for a file: MediaInfo's XML with its internal field names
        /// (track type="General|Video|Audio|Text|Menu", FrameRate, CodecID_Hint, Duration_String2,
        /// Channel_s_, ...), i.e. `mediainfo --Output=OLDXML --Language=raw -f`. Null when the file
        /// is missing, MediaInfo is not installed or fails.
        /// </summary>
        public static string FirmwareXml(string mediainfo, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
            try
            {
                var psi = new ProcessStartInfo(mediainfo ?? "mediainfo")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                };
                psi.ArgumentList.Add("--Output=OLDXML");
                psi.ArgumentList.Add("--Language=raw");
                psi.ArgumentList.Add("-f");
                psi.ArgumentList.Add(file);
                using (var p = Process.Start(psi))
                {
                    var stderr = p.StandardError.ReadToEndAsync();
                    var xml = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    stderr.Wait();
                    return p.ExitCode == 0 && xml.Contains("<track") ? xml : null;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("DeviceStandIn: mediainfo unavailable (" + ex.Message + ")");
                return null;
            }
        }

        /// <summary>
        /// The Java plugin's media JSON (Bridge.GetMediaAction): KEY_FRAMERATE, KEY_VIDEO_CODEC,
        /// KEY_AUDIO_CODEC, KEY_DURATION (ms), KEY_LANGUAGE, KEY_HEIGHT, KEY_WIDTH,
        /// KEY_CHANNEL_COUNT, KEY_SUBTITLE from the first video, audio and text tracks;
        /// "Error PathInvalide" for a missing file, "" when MediaInfo cannot read it.
        /// </summary>
        public static string JavaMediaJson(string mediainfo, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return "Error PathInvalide";
            var xml = FirmwareXml(mediainfo, file);
            if (xml == null) return "";
            var tracks = XDocument.Parse(xml).Descendants("track").ToList();
            Func<string, string, string> get = (type, field) =>
            {
                var t = tracks.FirstOrDefault(k => (string)k.Attribute("type") == type);
                var e = t == null ? null : t.Element(field);
                return e == null ? null : e.Value;
            };
            var duration = get("General", "Duration");
            double ms;
            if (duration != null && double.TryParse(duration, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ms))
                duration = ((long)ms).ToString(System.Globalization.CultureInfo.InvariantCulture);
            var answer = new Dictionary<string, string>
            {
                { "KEY_FRAMERATE", get("Video", "FrameRate") },
                { "KEY_VIDEO_CODEC", get("Video", "Format") },
                { "KEY_AUDIO_CODEC", get("Audio", "Format") },
                { "KEY_DURATION", duration },
                { "KEY_LANGUAGE", get("Audio", "Language") },
                { "KEY_HEIGHT", get("Video", "Height") },
                { "KEY_WIDTH", get("Video", "Width") },
                { "KEY_CHANNEL_COUNT", get("Audio", "Channel_s_") },
                { "KEY_SUBTITLE", get("Text", "Language") },
            };
            return System.Text.Json.JsonSerializer.Serialize(answer);
        }

        /// <summary>
        /// The OpenSubtitles movie hash: the file size plus the 64-bit little-endian words of the
        /// first and last 64 KiB, as 16 lower-case hex digits; null when the file cannot be read.
        /// </summary>
        public static string OpenSubtitlesHash(string file)
        {
            const int chunk = 65536;
            try
            {
                using (var s = File.OpenRead(file))
                {
                    ulong hash = (ulong)s.Length;
                    var buffer = new byte[chunk];
                    foreach (long start in new[] { 0L, Math.Max(0, s.Length - chunk) })
                    {
                        s.Position = start;
                        int read = 0, n;
                        while (read < chunk && (n = s.Read(buffer, read, chunk - read)) > 0) read += n;
                        for (int i = 0; i + 8 <= read; i += 8) hash = unchecked(hash + BitConverter.ToUInt64(buffer, i));
                    }
                    return hash.ToString("x16");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
