/*
 * GetInfo asks the helper for the streams of a path and then fills a TechnicalInfo: the container
 * comes from GetContainer, the codec, size and runtime from the first video stream, the codec and
 * channels from the first audio stream, and the language lists from all audio and subtitle
 * streams. Text values pass through as given, with empty strings turned into null. Numbers are
 * parsed with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;
using Renvetec.Api.Common;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    /// <summary>
    /// Turns the streams read by a media-info helper into the technical information of a media.
    /// Blocking: call it from a worker thread.
    /// </summary>
    public static class AnalyseHelper
    {
        /// <summary>
        /// sizeBytes is 0 for a disc structure (a folder). Null when the helper reads nothing.
        /// </summary>
        public static TechnicalInfo GetInfo(string path, long sizeBytes, CultureInfo culture, AbstractMediaInfoHelper helper)
        {
            if (string.IsNullOrEmpty(path) || helper == null)
            {
                return null;
            }

            var fileInfo = helper.GetFileInfoFromMediaInfo(path);
            if (fileInfo == null || fileInfo.StreamDetails == null)
            {
                return null;
            }

            // The culture only drives the upper-casing of language names.
            culture = culture ?? CultureInfo.InvariantCulture;
            var details = fileInfo.StreamDetails;
            // Only the first video stream and the first audio stream are described; the other
            // streams only add languages.
            var video = details.Videos.FirstOrDefault();
            var audio = details.Audios.FirstOrDefault();

            var info = new TechnicalInfo
            {
                Container = GetContainer(path, sizeBytes, fileInfo.MediaType),
                AudioLanguages = JoinLanguages(details.Audios.Select(k => k.Language), culture),
                Subtitles = JoinLanguages(details.Subtitles.Select(k => k.Language), culture)
            };

            if (video != null)
            {
                info.VideoCodec = EmptyToNull(video.Codec);
                info.VideoFramerate = EmptyToNull(video.FrameRate);
                info.Width = EmptyToNull(video.Width);
                info.Height = EmptyToNull(video.Height);
                info.Runtime = GetRuntimeInMinutes(video.Duration);

                int colorDepth;
                // A missing or non-numeric depth leaves VideoColorDepth at its default.
                if (int.TryParse(video.ColorDepth, NumberStyles.Integer, CultureInfo.InvariantCulture, out colorDepth))
                {
                    info.VideoColorDepth = colorDepth;
                }

                int width, height;
                // The definition and the ratio need both sizes as positive integers: 1920 by 1080
                // gives "1080p" and "1.78:1".
                if (int.TryParse(video.Width, NumberStyles.Integer, CultureInfo.InvariantCulture, out width)
                    && int.TryParse(video.Height, NumberStyles.Integer, CultureInfo.InvariantCulture, out height)
                    && width > 0 && height > 0)
                {
                    info.VideoDefinition = GetDefinition(width, height);
                    info.VideoAspectRatio = ((double)width / height).ToString("0.00", CultureInfo.InvariantCulture) + ":1";
                }
            }

            if (audio != null)
            {
                info.AudioCodec = EmptyToNull(audio.Format);
                info.AudioFormatProfile = EmptyToNull(audio.FormatProfile);
                info.AudioChannels = EmptyToNull(audio.Channels);
            }

            return info;
        }

        private static string GetContainer(string path, long sizeBytes, string mediaType)
        {
            // Only a folder passed with size 0 is checked for a disc structure: a BDMV subfolder,
            // or the folder itself named BDMV, gives "Blu-ray", and VIDEO_TS checked the same way
            // gives "DVD".
            if (sizeBytes == 0 && Directory.Exists(path))
            {
                if (Directory.Exists(Path.Combine(path, "BDMV")) || Path.GetFileName(path.TrimEnd('/', '\\')) == "BDMV")
                {
                    return "Blu-ray";
                }
                if (Directory.Exists(Path.Combine(path, "VIDEO_TS")) || Path.GetFileName(path.TrimEnd('/', '\\')) == "VIDEO_TS")
                {
                    return "DVD";
                }
            }

            // Otherwise the helper's media type wins over the file extension: "movie.mkv" with no
            // media type gives "MKV", and a path without an extension gives null.
            var extension = string.IsNullOrEmpty(mediaType) ? Path.GetExtension(path) : mediaType;
            return string.IsNullOrEmpty(extension) ? null : extension.TrimStart('.').ToUpperInvariant();
        }

        /// <summary>
        /// "uhd" from 3840 wide or 2160 high, then "1080p", "720p", else "sd".
        /// </summary>
        private static string GetDefinition(int width, int height)
        {
            // The thresholds are 3800 wide or 2000 high, then 1900 or 1000, then 1260 or 700, and
            // either side alone lifts the step: 3840 by 1600 is "uhd", 1920 by 800 is "1080p", 720
            // by 576 is "sd".
            if (width >= 3800 || height >= 2000) return "uhd";
            if (width >= 1900 || height >= 1000) return "1080p";
            if (width >= 1260 || height >= 700) return "720p";
            return "sd";
        }

        private static string JoinLanguages(IEnumerable<string> languages, CultureInfo culture)
        {
            // Blank entries are dropped, and duplicates are removed after trimming and
            // upper-casing, so "en", "EN " and "" give "EN"; no languages gives an empty string.
            return string.Join(", ", languages
                .Where(k => !string.IsNullOrWhiteSpace(k))
                .Select(k => k.Trim().ToUpper(culture))
                .Distinct()
                .ToArray());
        }

        /// <summary>
        /// Reads "5400000ms", "1 h 30 min", "13 min 20 s" or "01:30:00.000"; seconds are dropped.
        /// </summary>
        private static int GetRuntimeInMinutes(string duration)
        {
            if (string.IsNullOrWhiteSpace(duration))
            {
                return 0;
            }

            duration = duration.Trim();
            // The division truncates, so "5399999 ms" gives 89, and a decimal count is accepted.
            var milliseconds = Regex.Match(duration, @"^(\d+(?:\.\d+)?)\s*ms$");
            if (milliseconds.Success)
            {
                return (int)(double.Parse(milliseconds.Groups[1].Value, CultureInfo.InvariantCulture) / 60000d);
            }

            // Anchored only at the start, so anything after the seconds is ignored: "2:05:59"
            // gives 125.
            var clock = Regex.Match(duration, @"^(\d+):(\d{1,2}):(\d{1,2})");
            if (clock.Success)
            {
                return int.Parse(clock.Groups[1].Value) * 60 + int.Parse(clock.Groups[2].Value);
            }

            // The fallback adds whatever hour and minute counts it finds anywhere in the text:
            // "2h" gives 120, "45 min" gives 45, and a text with neither gives 0.
            var hours = Regex.Match(duration, @"(\d+)\s*h");
            var minutes = Regex.Match(duration, @"(\d+)\s*min");
            var total = 0;
            if (hours.Success) total += int.Parse(hours.Groups[1].Value) * 60;
            if (minutes.Success) total += int.Parse(minutes.Groups[1].Value);
            return total;
        }

        private static string EmptyToNull(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
