/*
 * Runs CaldaLix's soundtrack, conversion and length methods against real ffmpeg processes, then
 * measures the results with ffmpeg itself. Each test builds its inputs in a per-test temporary
 * folder with MakeTone or Run and calls CaldaLix. It then checks length through Duration and
 * loudness through MeanVolume. CaldaLix.ProcessName is static state shared by every test, so each
 * test sets it before calling CaldaLix and Dispose puts it back.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Xunit;

namespace Tests
{
    public class CaldaLixTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder, which Dispose
        /// removes with everything in it.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("caldalix").FullName;

        public void Dispose()
        {
            // Reset here because the static value would otherwise carry over into whichever test
            // runs next.
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";
            Directory.Delete(_dir, true);
        }

        // A 6-second sine tone at about -39 dB mean volume.
        private string MakeTone(string name)
        {
            var path = Path.Combine(_dir, name);
            // -y lets a later call with the same name overwrite the file instead of stopping at
            // ffmpeg's prompt.
            Run("ffmpeg", "-v", "quiet", "-y", "-f", "lavfi", "-i", "sine=frequency=440:duration=6", "-af", "volume=0.125", path);
            return path;
        }

        private static string Run(string file, params string[] args)
        {
            // Both streams are redirected and returned joined, standard error first, since ffmpeg
            // writes its reports, including volumedetect's, to standard error.
            var info = new ProcessStartInfo(file) { RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (var a in args) info.ArgumentList.Add(a);
            using var p = Process.Start(info);
            var err = p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return err;
        }

        private static float MeanVolume(string path)
        {
            var output = Run("ffmpeg", "-i", path, "-af", "volumedetect", "-f", "null", "-");
            // 12 is the length of "mean_volume:"; the number then runs up to the next "dB", so "
            // -39.1 dB" trims to "-39.1". Invariant culture keeps the decimal point parsing the
            // same on any locale.
            var line = output.Substring(output.IndexOf("mean_volume:") + 12);
            return float.Parse(line.Substring(0, line.IndexOf("dB")).Trim(), CultureInfo.InvariantCulture);
        }

        private static double Duration(string path)
        {
            double result = 0;
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";
            // The length comes through CaldaLix's own output callback, which the lambda captures.
            // Each line starting with "duration=" overwrites result, so the last such line wins,
            // and 0 is returned if none arrives.
            CaldaLix.CaldaLix.OutputDataFileLength = line =>
            {
                if (line != null && line.StartsWith("duration="))
                    result = double.Parse(line.Substring(9), CultureInfo.InvariantCulture);
            };
            CaldaLix.CaldaLix.GetAudioFileLength(path);
            return result;
        }

        [Fact]
        public void SoundtrackExcerptIsNormalisedAndTrimmed()
        {
            var input = MakeTone("tone.wav");
            Assert.InRange(Duration(input), 5.9, 6.1);

            CaldaLix.CaldaLix.ProcessName = "ffmpeg";
            var output = Path.Combine(_dir, "excerpt.wav");
            // The test expects the arguments 1 and 4 to cut about 4 seconds out of the 6-second
            // tone, brought within 1 dB of MeanVolumeDb.
            var command = CaldaLix.CaldaLix.ProcessSoundtrack(input, output, 1, 4, false, false);

            Assert.NotNull(command);
            Assert.InRange(Duration(output), 3.9, 4.1);
            Assert.InRange(MeanVolume(output), CaldaLix.CaldaLix.MeanVolumeDb - 1, CaldaLix.CaldaLix.MeanVolumeDb + 1);
        }

        /// <summary>
        /// With start 0 and length 4, a fade-in runs from 0 for 2 s and a fade-out starts at 2 for
        /// 2 s. With neither fade, ffmpeg's pass-through anull filter ends the chain after the
        /// gain.
        /// </summary>
        [Theory]
        [InlineData(true, true, "dB,afade=t=in:st=0:d=2,afade=t=out:st=2:d=2\"")]
        [InlineData(true, false, "dB,afade=t=in:st=0:d=2\"")]
        [InlineData(false, true, "dB,afade=t=out:st=2:d=2\"")]
        [InlineData(false, false, "dB,anull\"")]
        public void EachFadeCombinationWritesAFile(bool fadeIn, bool fadeOut, string filterEnd)
        {
            var input = MakeTone("tone.wav");
            var output = Path.Combine(_dir, "out.wav");
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";

            var command = CaldaLix.CaldaLix.ProcessSoundtrack(input, output, 0, 4, fadeIn, fadeOut);

            Assert.Contains(filterEnd, command);
            // More than 1000 bytes shows that audio was written, not just a header.
            Assert.True(new FileInfo(output).Length > 1000);
        }

        [Fact]
        public void GainRaisesQuietAndLowersLoudInput()
        {
            var quiet = MakeTone("quiet.wav");
            var loud = Path.Combine(_dir, "loud.wav");
            // volume=6 raises the same tone far above the quiet one, so the computed gain must
            // come out negative.
            Run("ffmpeg", "-v", "quiet", "-y", "-f", "lavfi", "-i", "sine=frequency=440:duration=6", "-af", "volume=6", loud);
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";

            var up = CaldaLix.CaldaLix.ProcessSoundtrack(quiet, Path.Combine(_dir, "a.wav"), 0, 3, false, false);
            var down = CaldaLix.CaldaLix.ProcessSoundtrack(loud, Path.Combine(_dir, "b.wav"), 0, 3, false, false);

            // Only the sign of the gain is checked for the quiet input; the loud output's loudness
            // is also measured.
            Assert.Matches("volume=[0-9.]+dB", up);
            Assert.Matches("volume=-[0-9.]+dB", down);
            Assert.InRange(MeanVolume(Path.Combine(_dir, "b.wav")), CaldaLix.CaldaLix.MeanVolumeDb - 1, CaldaLix.CaldaLix.MeanVolumeDb + 1);
        }

        [Fact]
        public void InputWithoutAudioGivesNull()
        {
            var video = Path.Combine(_dir, "video.mp4");
            Run("ffmpeg", "-v", "quiet", "-y", "-f", "lavfi", "-i", "color=c=black:s=64x64:d=1", video);
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";

            // The input has a video stream only, and null is expected even with both fades
            // requested.
            Assert.Null(CaldaLix.CaldaLix.ProcessSoundtrack(video, Path.Combine(_dir, "o.wav"), 0, 1, true, true));
        }

        [Fact]
        public void PathsWithSpacesQuotesAndTrailingBackslashesSurviveQuoting()
        {
            var input = MakeTone("my \"best\" tone.wav");
            // The C# literal yields two backslashes, which on Unix are ordinary file-name
            // characters. Together with the space and the quotes in the input name, they exercise
            // how command-line arguments get quoted.
            var converted = Path.Combine(_dir, "conv erted\\\\.mp3");
            CaldaLix.CaldaLix.ProcessName = "ffmpeg";

            CaldaLix.CaldaLix.ConvertOnTheFly(input, converted);
            CaldaLix.CaldaLix.UnixMakeFileExecutable(converted);

            Assert.True(File.Exists(converted));
            Assert.InRange(Duration(converted), 5.9, 6.2);
            // The user-execute bit must be set after UnixMakeFileExecutable.
            Assert.True((File.GetUnixFileMode(converted) & UnixFileMode.UserExecute) != 0);
        }
    }
}
