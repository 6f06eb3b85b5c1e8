/*
 * Lists the file extensions that a scan treats as video or music.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// File extensions (with their dot) that a scan treats as videos and as music.
    /// </summary>
    public static class ScanConst
    {
        /// <summary>
        /// Exposed as a sequence, so callers do their own comparison; IsMusicFile has no video
        /// counterpart.
        /// </summary>
        public static readonly IEnumerable<string> VideoExtension = new[]
        {
            ".mkv", ".mp4", ".m4v", ".avi", ".mov", ".wmv", ".mpg", ".mpeg", ".m2ts", ".mts", ".ts",
            ".vob", ".iso", ".divx", ".flv", ".webm", ".3gp", ".ogm", ".rmvb"
        };

        private static readonly string[] MusicExtension =
        {
            ".mp3", ".flac", ".wav", ".aac", ".m4a", ".ogg", ".wma", ".ape", ".alac", ".aiff", ".dsf", ".dff"
        };

        public static bool IsMusicFile(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return false;

            // The dot is added when it is missing and the case is ignored, so "FLAC" becomes
            // ".FLAC" and matches ".flac"; "." alone matches nothing.
            var ext = extension.StartsWith(".") ? extension : "." + extension;
            return MusicExtension.Any(k => string.Equals(k, ext, StringComparison.OrdinalIgnoreCase));
        }
    }
}
