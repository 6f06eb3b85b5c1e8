using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Subtitle files that sit beside a video ("Movie.fr.srt" next to "Movie.mkv").
    /// </summary>
    public static class ExternalSubtitles
    {
        private static readonly string[] SubtitleExtensions = { ".srt", ".ass", ".ssa", ".sub", ".idx", ".smi", ".vtt", ".sup" };

        /// <summary>
        /// The language tag of each subtitle file beside the video ("fr" for Movie.fr.srt), or the
        /// file's format when it has no tag. A path that is not a readable file gives nothing.
        /// </summary>
        public static IEnumerable<string> GetExternalSubtitles(string videoPath)
        {
            var result = new List<string>();
            foreach (var file in GetSubtitleFiles(videoPath))
            {
                var baseName = Path.GetFileNameWithoutExtension(videoPath);
                var middle = Path.GetFileNameWithoutExtension(file).Substring(baseName.Length).Trim('.', ' ', '-', '_');
                result.Add(string.IsNullOrEmpty(middle) ? Path.GetExtension(file).TrimStart('.') : middle);
            }
            return result;
        }

        /// <summary>
        /// Removes the subtitle files downloaded for the video in an earlier playback, kept in the
        /// application's subtitle folder under the video's name.
        /// </summary>
        public static void CleanVideoSubtitle(string videoPath)
        {
            if (string.IsNullOrEmpty(videoPath))
                return;

            var folder = BusinessPath.GetContextualPath("Subtitles");
            if (!Directory.Exists(folder))
                return;

            var baseName = Path.GetFileNameWithoutExtension(videoPath);
            if (string.IsNullOrEmpty(baseName))
                return;

            foreach (var file in Directory.GetFiles(folder))
            {
                if (!Path.GetFileName(file).StartsWith(baseName + ".", StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    File.Delete(file);
                }
                catch (IOException ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private static IEnumerable<string> GetSubtitleFiles(string videoPath)
        {
            if (string.IsNullOrEmpty(videoPath) || !File.Exists(videoPath))
                return Enumerable.Empty<string>();

            var folder = Path.GetDirectoryName(videoPath);
            var baseName = Path.GetFileNameWithoutExtension(videoPath);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return Enumerable.Empty<string>();

            return Directory.GetFiles(folder)
                .Where(f => SubtitleExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => Path.GetFileName(f).StartsWith(baseName, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }
    }
}
