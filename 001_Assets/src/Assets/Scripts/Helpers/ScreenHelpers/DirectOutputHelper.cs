/*
 * Picks a display output mode that matches a video's resolution and frame rate, and applies or
 * resets that mode through the firmware bridge. GetBestSystem is the entry point:
 * GetSystemDependingOnResolution reloads the ignored-mode list from the XML configuration file,
 * then dispatches on width to a chain of Scale and UpScale helpers. Each helper tries its
 * preferred mode and falls through to a larger one when that mode is listed as ignored, ending in
 * a name lookup in AvailableSystems. IsEnabled, SetTVSystemBack and SetTVSystemEmergencyFallback
 * read or rewrite the same configuration file, and any failure to read it is logged rather than
 * thrown.
 */
using Assets.Scripts.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers.ScreenHelpers
{
    public class DirectOutputHelper
    {
        public static bool VerboseMode = false;
        private static string _configurationPath = "/sdcard/Android/data/com.elvenix.global/directOutputConfiguration.xml";
        /// <summary>
        /// Maps mode names to the integer codes that GetBestSystem returns; the Scale helpers build
        /// these keys as strings, so renaming a key makes GetSystem log an error and return null.
        /// For the eight accepted frame rates, every name the helpers build is a key here.
        /// </summary>
        public static Dictionary<string, int> AvailableSystems = new Dictionary<string, int>()
        {
            { "AUTO", 0},
            { "NTSC", 1},
            { "PAL", 2},
            { "480P", 3},
            { "576P", 4},
            { "720P @ 50Hz", 5},
            { "720P @ 59Hz", 16},
            { "720P @ 60Hz", 6},
            { "1080I @ 50Hz", 7},
            { "1080I @ 59Hz", 17},
            { "1080I @ 60Hz", 8},
            { "1080P @ 23Hz", 18},
            { "1080P @ 24Hz", 15},
            { "1080P @ 25Hz", 29},
            { "1080P @ 30Hz", 30},
            { "1080P @ 50Hz", 9},
            { "1080P @ 59Hz", 19},
            { "1080P @ 60Hz", 10},
            { "3840x2160P @ 23Hz", 20},
            { "3840x2160P @ 24Hz", 11},
            { "3840x2160P @ 25Hz", 12},
            { "3840x2160P @ 29Hz", 21},
            { "3840x2160P @ 30Hz", 13},
            { "3840x2160P @ 50Hz", 23},
            { "3840x2160P @ 59Hz", 28},
            { "3840x2160P @ 60Hz", 22},
            { "4096x2160P @ 24Hz", 14},
            { "4096x2160P @ 25Hz", 26},
            { "4096x2160P @ 30Hz", 27},
            { "4096x2160P @ 50Hz", 24},
            { "4096x2160P @ 60Hz", 25}
        };

        /// <summary>
        /// Null until GetSystemDependingOnResolution first runs. It is refreshed on every call, and
        /// all the helpers below read it, so they may only run after that refresh.
        /// </summary>
        static List<string> _ignoredResolutions = null;

        /// <summary>
        /// Width 0 or a frame rate outside the list (for example 48) counts as incompatible; height
        /// is not checked.
        /// </summary>
        private static bool IsCompatible(int width, int videoFramerate)
        {
            return width != 0 && new int[] { 23, 24, 25, 29, 30, 50, 59, 60 }.Any(k => k == videoFramerate);
        }

        /// <summary>
        /// Note the argument order: width, frame rate, then height. Example: (1920, 25, 1080)
        /// reaches Get1440or1920Configuration, which returns the "1080I @ 50Hz" code unless
        /// Ignore1080i is set. Null or incompatible input falls back to AUTO.
        /// </summary>
        public static int? GetBestSystem(int width, int videoFramerate, int height)
        {
            if (!IsCompatible(width, videoFramerate))
            {
                return GetSystem("AUTO");
            }
            int? result = GetSystemDependingOnResolution(width, height, videoFramerate);

            if (result.HasValue)
                return result;

            return GetSystem("AUTO");
        }

        /// <summary>
        /// Exact SD sizes and widths of 1440 or 1920 are handled first, and the remaining widths by
        /// range. For example, 1280x720 falls through to ScaleTo720P, 2560 goes to ScaleTo3840 and
        /// 4096 to ScaleTo4096. An exception yields null, which GetBestSystem turns into AUTO.
        /// </summary>
        private static int? GetSystemDependingOnResolution(int width, int height, int videoFramerate)
        {
            try
            {
                _ignoredResolutions = GetIgnoredResolutions();
                switch (width)
                {
                    case 640:
                        if (height == 480)
                        {
                            // A 640- or 720-wide frame with any other height falls out of the
                            // switch and is handled by the width <= 1280 range.
                            return GetHeigh480Configuration(videoFramerate);
                        }
                        break;
                    case 720:
                        if (height == 480)
                        {
                            return GetHeigh480Configuration(videoFramerate);
                        }

                        if (height == 576)
                        {
                            return Get720x576Configuration(videoFramerate);
                        }
                        break;
                    case 1440:
                    case 1920:
                        return Get1440or1920Configuration(videoFramerate);
                }

                if (width <= 1280)
                    return ScaleTo720P(videoFramerate);

                if (width < 1920)
                    return ScaleTo1080P(videoFramerate);

                if (width <= 3840)
                    return ScaleTo3840(videoFramerate);

                if (width > 3840)
                    return ScaleTo4096(videoFramerate);
            }
            catch (Exception ex)
            {
                Debug.LogError("GetSystemDependingOnResolution exception thrown => " + ex.Message + ", [STACKTRACE] (" + ex.StackTrace + ")");
                return null;
            }

            return null;
        }

        private static int? Get1440or1920Configuration(int videoFramerate)
        {
            // At 25 or 29 fps, interlaced 1080 at twice the rate is preferred, for example 29
            // gives "1080I @ 59Hz". All other rates, or an ignored interlaced mode, go to
            // progressive 1080.
            if (videoFramerate == 25 || videoFramerate == 29)
            {
                if (!_ignoredResolutions.Contains("Ignore1080i"))
                {
                    return GetSystem("1080I @ " + DoubleFramerate(videoFramerate) + "Hz");
                }
            }
            return ScaleTo1080P(videoFramerate);
        }

        private static int? Get720x576Configuration(int videoFramerate)
        {
            // Only 25 fps at 720x576 tries PAL first; other rates are scaled to 720p.
            if (videoFramerate == 25)
            {
                return UpScalePAL(videoFramerate);
            }
            return ScaleTo720P(videoFramerate);
        }

        private static int? GetHeigh480Configuration(int videoFramerate)
        {
            // Only 29 fps at 480 lines tries NTSC first; other rates are scaled to 720p.
            if (videoFramerate == 29)
            {
                return UpScaleNTSC(videoFramerate);
            }
            return ScaleTo720P(videoFramerate);
        }

        /// <summary>
        /// The fallback order is NTSC, then 480P, then 720p, each step skipped if its Ignore entry
        /// is present.
        /// </summary>
        private static int? UpScaleNTSC(int videoFramerate)
        {
            if (!_ignoredResolutions.Contains("IgnoreNTSC"))
            {
                return GetSystem("NTSC");
            }

            if (!_ignoredResolutions.Contains("Ignore480p"))
            {
                return GetSystem("480P");
            }
            return ScaleTo720P(videoFramerate);
        }

        /// <summary>
        /// The fallback order is PAL, then 576P, then 720p.
        /// </summary>
        private static int? UpScalePAL(int videoFramerate)
        {
            if (!_ignoredResolutions.Contains("IgnorePAL"))
            {
                return GetSystem("PAL");
            }
            if (!_ignoredResolutions.Contains("Ignore576p"))
            {
                return GetSystem("576P");
            }
            return ScaleTo720P(videoFramerate);
        }

        /// <summary>
        /// 25, 29 and 30 fps use the doubled 720p rate, for example 25 gives "720P @ 50Hz". There
        /// is no 720p entry at 23 or 24 Hz, so those rates move up to 1080p, as does any rate when
        /// Ignore720p is set.
        /// </summary>
        private static int? ScaleTo720P(int videoFramerate)
        {
            if (!_ignoredResolutions.Contains("Ignore720p"))
            {
                switch (videoFramerate)
                {
                    case 25:
                    case 30:
                    case 29:
                        return GetSystem("720P @ " + DoubleFramerate(videoFramerate) + "Hz");

                }

                if (videoFramerate == 23 || videoFramerate == 24)
                {
                    return ScaleTo1080P(videoFramerate);
                }
                return GetSystem("720P @ " + videoFramerate + "Hz");
            }
            return ScaleTo1080P(videoFramerate);
        }

        private static int? ScaleTo1080P(int videoFramerate)
        {
            // For example, 30 fps gives "1080P @ 60Hz", and 23, 24, 50 and 60 keep their own rate.
            if (videoFramerate == 25 || videoFramerate == 30)
            {
                return GetSystem("1080P @ " + DoubleFramerate(videoFramerate) + "Hz");
            }

            // 29 and 59 fps map to progressive 1080 at 59 Hz (the interlaced mode is chosen before, unless ignored).
            if (videoFramerate == 29 || videoFramerate == 59)
            {
                return GetSystem("1080P @ 59Hz");
            }
            return GetSystem("1080P @ " + videoFramerate + "Hz");
        }

        private static int? ScaleTo3840(int videoFramerate)
        {
            // Uses the frame rate as it is, so 3840-wide content at 59 fps gives "3840x2160P @
            // 59Hz"; if Ignore3840 is set, it falls back to 1080p.
            if (!_ignoredResolutions.Contains("Ignore3840"))
            {
                return GetSystem("3840x2160P @ " + videoFramerate + "Hz");
            }
            return ScaleTo1080P(videoFramerate);
        }

        private static int? ScaleTo4096(int videoFramerate)
        {
            // 4096 width is chosen only at 24 fps; any other rate, for example 30, goes to
            // "3840x2160P @ 30Hz".
            if (videoFramerate == 24 && !_ignoredResolutions.Contains("Ignore4096"))
            {
                return GetSystem("4096x2160P @ 24Hz");
            }
            return ScaleTo3840(videoFramerate);
        }

        /// <summary>
        /// Doubles a frame rate to a display refresh rate: 25 gives 50 and 30 gives 60, but 29
        /// gives 59 because the keys use 59 for that rate.
        /// </summary>
        private static int DoubleFramerate(int val)
        {
            if (val == 29)
            {
                return 59;
            }
            return val * 2;
        }

        /// <summary>
        /// An unknown name is logged and returns null instead of throwing.
        /// </summary>
        private static int? GetSystem(string name)
        {
            try
            {
                return AvailableSystems[name];
            }
            catch (KeyNotFoundException)
            {
                Debug.LogError("GetSystem error : system name [" + name + "] not found");
                return null;
            }
        }

        /// <summary>
        /// Collects the names of child elements of DirectOutputConfiguration that start with
        /// "ignore" (in any case) and hold true. Callers test the names with case-sensitive
        /// Contains, so an element must be spelled exactly, for example Ignore720p. A missing or
        /// unreadable file gives an empty list, so no mode is ignored.
        /// </summary>
        private static List<string> GetIgnoredResolutions()
        {
            List<string> resolutionsList = new List<string>();

            try
            {
                using (XmlReader reader = XmlReader.Create(_configurationPath))
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "DirectOutputConfiguration")
                        {
                            XElement directOutputParameters = XNode.ReadFrom(reader) as XElement;

                            if (directOutputParameters != null)
                            {
                                foreach (XElement xElement in directOutputParameters.Elements())
                                {
                                    // bool.Parse throws on a value other than true or false; the
                                    // catch then returns only the names gathered before it.
                                    if (xElement != null && xElement.Name.ToString().ToLowerInvariant().StartsWith("ignore") && bool.Parse(xElement.Value))
                                    {
                                        resolutionsList.Add(xElement.Name.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Echec de la récupérations des résolutions ignorées => " + ex.Message);
            }

            return resolutionsList;
        }

        /// <summary>
        /// Creates a new bridge on each call and passes the code through unchanged.
        /// </summary>
        public static void SetTVSystem(int tvSystem)
        {
            var bridge = new RenvetecPluginFirmwareBridge();
            bridge.SetTvSystem(tvSystem);
        }

        /// <summary>
        /// Applies the code stored in ForceResolutionValue; a missing element changes nothing, and
        /// a value that is not an integer is logged.
        /// </summary>
        public static void SetTVSystemBack()
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(_configurationPath))
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "DirectOutputConfiguration")
                        {
                            XElement directOutputParameters = XNode.ReadFrom(reader) as XElement;

                            if (directOutputParameters != null)
                            {
                                foreach (XElement xElement in directOutputParameters.Elements())
                                {
                                    if (xElement != null && xElement.Name == "ForceResolutionValue")
                                    {
                                        SetTVSystem(int.Parse(xElement.Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("SetTVSystemBack : Echec lors de la définition du tvsystem => " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the ForceResolutionBasedOnLaunchedVideo flag; a missing element, file or parse
        /// failure all count as disabled.
        /// </summary>
        public static bool IsEnabled()
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(_configurationPath))
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "DirectOutputConfiguration")
                        {
                            XElement directOutputParameters = XNode.ReadFrom(reader) as XElement;

                            if (directOutputParameters != null)
                            {
                                foreach (XElement xElement in directOutputParameters.Elements())
                                {
                                    if (xElement != null && xElement.Name == "ForceResolutionBasedOnLaunchedVideo")
                                    {
                                        return bool.Parse(xElement.Value);
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to check if DirectOutput is enabled => " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Resets the output to 0, the AUTO entry, and stores 0 in ForceResolutionValue. Unlike the
        /// readers above, it searches only the direct children of the document root, and it does
        /// not catch load or save errors.
        /// </summary>
        public static void SetTVSystemEmergencyFallback()
        {
            var bridge = new RenvetecPluginFirmwareBridge();
            if (!bridge.IsPlayerDirectOutputAvailable())
                return;

            int tvsystem = bridge.GetTvSystem();
            // -1 and 0 need no reset, so in those cases the file is neither loaded nor rewritten.
            if (tvsystem != -1 && tvsystem != 0)
            {
                XDocument xDoc = XDocument.Load(_configurationPath);

                foreach (XElement xElement in xDoc.Root.Elements())
                {
                    if (xElement != null && xElement.Name == "ForceResolutionValue")
                    {
                        // The bridge is reset only when the file holds a ForceResolutionValue
                        // element; without one the file is saved unchanged.
                        bridge.SetTvSystem(0);
                        xElement.Value = "0";
                    }
                }

                xDoc.Save(_configurationPath);
            }
        }
    }
}
