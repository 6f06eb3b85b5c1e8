using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// The player's decoder plays MPEG-4 ASP video but refuses AVI files whose video tag is one of
    /// the DivX names. Such a file plays once the tag says XviD: only the 4 bytes of the tag are
    /// rewritten, in the stream header (fccHandler) and in the video format (biCompression) of the
    /// AVI header; the video data is not touched.
    /// </summary>
    public static class FourCC
    {
        /// <summary>
        /// DivX tags of MPEG-4 Part 2 video, which the XviD tag decodes the same way.
        /// </summary>
        private static readonly string[] RejectedTags = { "DIVX", "divx", "DivX", "DX50", "dx50" };

        private const string AcceptedTag = "XVID";

        /// <summary>
        /// The header lists are read up to this size; a larger one is taken as a damaged file.
        /// </summary>
        private const long MaxHeaderSize = 16 * 1024 * 1024;

        /// <summary>
        /// True when the file is an AVI whose video carries a DivX tag, so Update can make it
        /// playable.
        /// </summary>
        public static bool IsSupported(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return false;
                }

                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var tags = FindVideoTags(stream);
                    return tags != null && (IsRejected(tags.Handler) || IsRejected(tags.Compression));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the XviD tag in place of the DivX one. False when the file is not an AVI with a
        /// video stream or cannot be written; true when the tags are now accepted.
        /// </summary>
        public static bool Update(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return false;
                }

                using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    var tags = FindVideoTags(stream);
                    if (tags == null)
                    {
                        return false;
                    }

                    if (IsRejected(tags.Handler))
                    {
                        WriteTag(stream, tags.HandlerOffset, tags.Handler, MatchCase(tags.Handler));
                    }

                    if (IsRejected(tags.Compression))
                    {
                        WriteTag(stream, tags.CompressionOffset, tags.Compression, MatchCase(tags.Compression));
                    }

                    stream.Flush();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsRejected(string tag)
        {
            return tag != null && RejectedTags.Contains(tag);
        }

        /// <summary>
        /// Lower-case tags (as fccHandler often is) stay lower case.
        /// </summary>
        private static string MatchCase(string tag)
        {
            return tag.All(c => !char.IsLetter(c) || char.IsLower(c)) ? AcceptedTag.ToLowerInvariant() : AcceptedTag;
        }

        /// <summary>
        /// Writes the 4 bytes of a tag after checking they still hold the tag that was read.
        /// </summary>
        private static void WriteTag(Stream stream, long offset, string expected, string tag)
        {
            stream.Seek(offset, SeekOrigin.Begin);
            var current = ReadTag(stream);
            if (current != expected)
            {
                throw new IOException("The AVI header changed while it was being updated.");
            }

            stream.Seek(offset, SeekOrigin.Begin);
            stream.Write(Encoding.ASCII.GetBytes(tag), 0, 4);
        }

        private class VideoTags
        {
            public string Handler;
            public long HandlerOffset;
            public string Compression;
            public long CompressionOffset;
        }

        /// <summary>
        /// Walks RIFF "AVI " / LIST "hdrl" / LIST "strl" to the first stream whose strh type is
        /// "vids", and returns its fccHandler and the biCompression of its strf. Null for any other
        /// file.
        /// </summary>
        private static VideoTags FindVideoTags(Stream stream)
        {
            if (stream.Length < 12)
            {
                return null;
            }

            stream.Seek(0, SeekOrigin.Begin);
            if (ReadTag(stream) != "RIFF")
            {
                return null;
            }
            ReadUInt32(stream);
            if (ReadTag(stream) != "AVI ")
            {
                return null;
            }

            long position = 12;
            while (position + 12 <= stream.Length)
            {
                stream.Seek(position, SeekOrigin.Begin);
                var id = ReadTag(stream);
                long size = ReadUInt32(stream);
                long dataStart = position + 8;
                if (dataStart + size > stream.Length)
                {
                    return null;
                }

                if (id == "LIST" && ReadTag(stream) == "hdrl")
                {
                    if (size > MaxHeaderSize)
                    {
                        return null;
                    }
                    return FindInHeaderList(stream, dataStart + 4, dataStart + size);
                }

                // The movie data comes after the header list, so there is nothing more to find.
                if (id == "LIST")
                {
                    return null;
                }

                position = dataStart + size + (size & 1);
            }

            return null;
        }

        private static VideoTags FindInHeaderList(Stream stream, long start, long end)
        {
            long position = start;
            while (position + 8 <= end)
            {
                stream.Seek(position, SeekOrigin.Begin);
                var id = ReadTag(stream);
                long size = ReadUInt32(stream);
                long dataStart = position + 8;
                if (dataStart + size > end)
                {
                    return null;
                }

                if (id == "LIST" && size >= 4 && ReadTag(stream) == "strl")
                {
                    var tags = FindInStreamList(stream, dataStart + 4, dataStart + size);
                    if (tags != null)
                    {
                        return tags;
                    }
                }

                position = dataStart + size + (size & 1);
            }

            return null;
        }

        private static VideoTags FindInStreamList(Stream stream, long start, long end)
        {
            VideoTags tags = null;
            long position = start;
            while (position + 8 <= end)
            {
                stream.Seek(position, SeekOrigin.Begin);
                var id = ReadTag(stream);
                long size = ReadUInt32(stream);
                long dataStart = position + 8;
                if (dataStart + size > end)
                {
                    return null;
                }

                if (id == "strh" && size >= 8)
                {
                    if (ReadTag(stream) != "vids")
                    {
                        return null;
                    }
                    tags = new VideoTags
                    {
                        Handler = ReadTag(stream),
                        HandlerOffset = dataStart + 4
                    };
                }
                else if (id == "strf" && tags != null && size >= 20)
                {
                    // BITMAPINFOHEADER: biSize, biWidth, biHeight, biPlanes + biBitCount, then
                    // biCompression.
                    stream.Seek(dataStart + 16, SeekOrigin.Begin);
                    tags.Compression = ReadTag(stream);
                    tags.CompressionOffset = dataStart + 16;
                    return tags;
                }

                position = dataStart + size + (size & 1);
            }

            return null;
        }

        private static string ReadTag(Stream stream)
        {
            var bytes = ReadBytes(stream, 4);
            return bytes == null ? null : Encoding.ASCII.GetString(bytes);
        }

        private static long ReadUInt32(Stream stream)
        {
            var bytes = ReadBytes(stream, 4);
            if (bytes == null)
            {
                throw new EndOfStreamException();
            }
            return bytes[0] | ((long)bytes[1] << 8) | ((long)bytes[2] << 16) | ((long)bytes[3] << 24);
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return bytes;
        }
    }
}
