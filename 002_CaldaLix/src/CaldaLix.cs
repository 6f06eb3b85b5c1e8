/*
 * Runs external command-line tools through Process: ffprobe reports a file's duration, ffmpeg
 * measures loudness and cuts a level-adjusted excerpt with optional fades or converts a file, and
 * chmod marks a file executable. The static settings ProcessName, FadeDuration and MeanVolumeDb
 * are read at call time, so changing them affects later runs. ProcessSoundtrack runs ffmpeg twice
 * in order: the first run measures the mean volume, and the second applies the gain that moves it
 * to MeanVolumeDb. Paths pass through Quote and numbers through Format before being joined into
 * argument strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;

namespace CaldaLix
{
    public class CaldaLix
    {
        /// <summary>
        /// This may be a bare name or a path. A bare "ffmpeg.exe" has an empty directory, so
        /// GetAudioFileLength runs a bare "ffprobe.exe".
        /// </summary>
        public static string ProcessName = "ffmpeg.exe";
        public static int FadeDuration = 2;
        /// <summary>
        /// This is the target mean level in dB. The applied gain is this minus the measured mean,
        /// for example -15 - (-20.5) = 5.5 dB.
        /// </summary>
        public static float MeanVolumeDb = -15.00f;
        /// <summary>
        /// Receives each stdout line from ffprobe, and then null when the stream ends, because
        /// OutputDataReceived signals end of output that way.
        /// </summary>
        public static Action<string> OutputDataFileLength;

        public static void GetAudioFileLength(string inputPath)
        {
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            // The length comes from ffprobe, beside the ffmpeg that ProcessName names.
            process.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(ProcessName), "ffprobe" + Path.GetExtension(ProcessName));
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.Arguments = "-v quiet -show_entries format=duration " + Quote(inputPath);
            process.OutputDataReceived += (s, e) => OutputDataFileLength(e.Data);
            process.Start();
            process.BeginOutputReadLine();
            // WaitForExit with no timeout also waits for the asynchronous output to be delivered,
            // so the callback has seen every line before the method returns.
            process.WaitForExit();
        }

        public static string ProcessSoundtrack(string inputPath, string outputPath, float start, float duration, bool fadeIn, bool fadeOut)
        {
            var output = new List<string>();
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = ProcessName;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.Arguments = "-i " + Quote(inputPath) + " -af \"volumedetect\" -vn -sn -dn -f null /dev/null";
            process.Start();

            string lineError;
            // ffmpeg writes its report to stderr. Reading it to the end before WaitForExit keeps
            // the pipe from filling and stalling the process.
            while ((lineError = process.StandardError.ReadLine()) != null)
            {
                output.Add(lineError);
            }

            process.WaitForExit();
            process.Dispose();

            // SingleOrDefault returns null when no line mentions mean_volume and throws if more
            // than one line does.
            var meanVolumeDbLine = output.Where(x => x.Contains("mean_volume")).SingleOrDefault();
            // Keeps the text after the first colon and before the first 'd': "...mean_volume:
            // -20.5 dB" gives " -20.5 ", which becomes "-20.5".
            var meanVolumeDbString = meanVolumeDbLine?.Split(':')[1].Split('d')[0].Replace(" ", string.Empty);

            float meanVolumeFileDb;
            // The invariant culture lets the '.' that ffmpeg prints parse on any locale. TryParse
            // returns false for null.
            if (float.TryParse(meanVolumeDbString, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out meanVolumeFileDb))
            {
                process = new Process();
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = ProcessName;
                // Putting -ss and -t before -i cuts the input, so the excerpt starts at time 0 and
                // the fade times count from its start.
                process.StartInfo.Arguments = "-y -ss " + Format(start) + " -t " + Format(duration)
                    + " -vn -i " + Quote(inputPath) + " -af \"volume=" + Format(MeanVolumeDb - meanVolumeFileDb) + "dB,"
                    + GetFadesArguments(fadeIn, fadeOut, duration) + "\" " + Quote(outputPath);
                process.Start();
                process.WaitForExit();
                process.Dispose();

                return ProcessName + " " + process.StartInfo.Arguments;
            }

            // Null means the measured level was missing (no audio stream) or could not be parsed,
            // and the second run never started.
            return null;
        }

        private static string GetFadesArguments(bool fadeIn, bool fadeOut, float duration)
        {

            // FadeDuration is an int, so it joins the string directly without Format.
            var fadeInString = "afade=t=in:st=0:d=" + FadeDuration;
            // The fade-out starts FadeDuration before the end of the excerpt: with duration 30 and
            // FadeDuration 2 this gives st=28:d=2.
            var fadeOutString = "afade=t=out:st=" + Format(duration - FadeDuration) + ":d=" + FadeDuration;

            if (fadeIn && fadeOut)
            {
                return fadeInString + "," + fadeOutString;
            }
            else if (fadeIn)
            {
                return fadeInString;
            }
            else if (fadeOut)
            {
                return fadeOutString;
            }

            // With no fades, ffmpeg's pass-through filter follows the "dB," of the volume filter.
            return "anull";
        }

        public static void ConvertOnTheFly(string inputPath, string outputPath)
        {
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = ProcessName;
            // ffmpeg picks the output format from outputPath's extension. -vn -sn -dn drop video,
            // subtitle and data streams, and -y overwrites an existing file.
            process.StartInfo.Arguments = "-y -i " + Quote(inputPath) + " -vn -sn -dn " + Quote(outputPath);
            process.Start();
            process.WaitForExit();
        }

        public static void UnixMakeFileExecutable(string inputPath)
        {
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = "chmod";
            // a+x adds execute permission for owner, group and others and leaves the other mode
            // bits unchanged.
            process.StartInfo.Arguments = "a+x " + Quote(inputPath);
            process.Start();
            process.WaitForExit();
        }

        private static string Format(float value)
        {
            // ToString uses the current culture, so a decimal comma is swapped for the '.' that
            // ffmpeg expects: 5,5 becomes 5.5.
            return value.ToString().Replace(',', '.');
        }

        private static string Quote(string value)
        {
            // Follows Windows argument-splitting rules, where backslashes are literal unless a
            // quote follows. Before an embedded quote they are doubled and one more is added, and
            // trailing ones are doubled before the closing quote. For example, x\" becomes
            // "x\\\"", C:\d\ becomes "C:\d\\", and null gives "".
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    // Backslashes are held back until the next character decides how many to
                    // write.
                    backslashes++;
                    continue;
                }
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(c);
            }
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
