/*
 * Runs a MediaInfo analysis on the main thread for a worker thread that blocks until it ends.
 * ComputeMediaInfo clears the previous entity, stores the file name and raises a flag. The next
 * Update aborts any run in progress and starts ProcessNewFile, which awaits the firmware plugin,
 * reads the XML result file from the destination folder, sorts each track's child elements into a
 * MediaInfoEntity, deletes the file and signals the event. GenerateFileInfo and the other getters
 * then read that entity, which is null after any failure, and _isProcessing tells Abort whether a
 * caller is still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers.AnalyseHelpers;
using UnityEngine;
using Debug = UnityEngine.Debug;
using FileInfo = Assets.Scripts.Helpers.AnalyseHelpers.FileInfo;

namespace Assets.Scripts.Components
{
    public class MediaInfoWorkerComponent : MonoBehaviour
    {
        public AutoResetEvent AutoResetEvent
        {
            get
            {
                return _autoResetEvent ?? (_autoResetEvent = new AutoResetEvent(false));
            }
        }

        private MediaInfoEntity _mediaInfoEntity;
        private Guid _identifier;
        private string _filename;
        private AutoResetEvent _autoResetEvent;
        private bool _hasToCompute;
        private string _destinationFolder;
        private Coroutine _processCoroutine;
        private bool _isProcessing;

        private void Start()
        {
            _filename = null;
            // The result file is looked for in /tmp/ when that folder exists, and in the other
            // folder otherwise.
            if (Directory.Exists("/tmp/")) _destinationFolder = "/tmp/";
            else _destinationFolder = "/data/system/smb/";
        }

        private void Update()
        {
            if (!_hasToCompute) return;

            _hasToCompute = false;

            // Stops a run still in progress before starting the next, so only one run at a time
            // uses the fields and the result file.
            Abort();
            _processCoroutine = StartCoroutine(ProcessNewFile());
        }

        /// <summary>
        /// Abort and reset thread work
        /// </summary>
        public void Abort() 
        {
            if(_processCoroutine != null) 
            {
                // Stopping the coroutine skips its remaining steps, so that run does not delete
                // the result file.
                StopCoroutine(_processCoroutine);
                RenvetecPluginFirmwareBridge plugin = new RenvetecPluginFirmwareBridge();
                plugin.StopTask("getMediaInfo");
                // A run stopped before its end never released its caller, so it is released here.
                if (_isProcessing) AutoResetEvent.Set();
            }

            _processCoroutine = null;
        }

        public void ComputeMediaInfo(string fileName)
        {
            // Cleared before the flag is raised, so getters read null rather than the previous
            // file's data until this run finishes.
            _mediaInfoEntity = null;
            _filename = fileName;
            _hasToCompute = true;
            // Blocks until ProcessNewFile or Abort signals; calling it from the thread that runs
            // Update would never return.
            AutoResetEvent.WaitOne();
        }

        /// <summary>
        /// Actual MediaInfo Work. Access the data and processes it for a later use. 
        /// </summary>
        public IEnumerator ProcessNewFile()
        {
            // Set for the whole run and cleared only where the run releases its caller itself, so
            // Abort releases the caller exactly when a run is cut short.
            _isProcessing = true;
            RenvetecPluginFirmwareBridge plugin = new RenvetecPluginFirmwareBridge();
            // GetMediaInfo is given only the file name, yet the run reads its result from this
            // path.
            string filePath = Path.Combine(_destinationFolder, "mediaInfoResult.xml");

            string result = string.Empty; 
            yield return plugin.GetMediaInfo(_filename, k => { result = k; });

            // Only the literal "Failed" is treated as failure; any other answer, even an empty
            // one, goes on to read the file.
            if (result == "Failed" )
            {
                Debug.LogError("MediaInfoRaw has failed");
                _mediaInfoEntity = null;
                // Removing the file on failure keeps a later run from reading a leftover file.
                File.Delete(filePath);
                _isProcessing = false;
                AutoResetEvent.Set();
                yield break;
            }

            _mediaInfoEntity = new MediaInfoEntity();
            _mediaInfoEntity.AudioProperties = new Dictionary<int, Dictionary<string, string>>();
            _mediaInfoEntity.TextProperties = new Dictionary<int, Dictionary<string, string>>();
            _mediaInfoEntity.GeneralProperties = new Dictionary<string, string>();
            _mediaInfoEntity.VideoProperties = new Dictionary<string, string>();
            _mediaInfoEntity.MenuProperties = new Dictionary<string, string>();
            const string audio = "Audio";
            const string texte = "Text";
            //Reading the file and sorting the data
            int countAudio = 0;
            int countText = 0;
            try
            {
                // A missing or malformed file throws inside this try and ends as a null entity.
                using (XmlReader reader = XmlReader.Create(filePath))
                while (reader.Read())
                {
                    // Only track elements are read; XNode.ReadFrom consumes each one with its
                    // children.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "track")
                    {
                        XElement el = XNode.ReadFrom(reader) as XElement;
                        if (el != null)
                        {
                            // A track without a type attribute throws here, which the catch turns
                            // into a null entity; types other than the five below are ignored.
                            string trackType = el.Attribute("type").Value;
                            Dictionary<string, string> trackValue;
                            switch (trackType)
                            {

                                case "General":
                                    // Keys are the children's XName strings, so an element in a
                                    // namespace appears as {namespace}name.
                                    foreach (XElement item in el.Elements())
                                    {
                                        // For General, Video and Menu, all tracks of that type
                                        // share one dictionary and the first value seen for a name
                                        // wins, so a second video track only adds names the first
                                        // lacked.
                                        if (!_mediaInfoEntity.GeneralProperties.ContainsKey(item.Name.ToString()))
                                        {
                                            _mediaInfoEntity.GeneralProperties.Add(item.Name.ToString(), item.Value);
                                        }
                                    }
                                    break;
                                case "Video":
                                    foreach (XElement item in el.Elements())
                                    {
                                        if (!_mediaInfoEntity.VideoProperties.ContainsKey(item.Name.ToString()))
                                        {
                                            _mediaInfoEntity.VideoProperties.Add(item.Name.ToString(), item.Value);
                                        }
                                    }
                                    break;
                                case audio:
                                    // Audio and Text tracks each get their own dictionary, keyed
                                    // by a counter from 0 in document order, which matches the
                                    // index loops in GenerateFileInfo.
                                    trackValue = new Dictionary<string, string>();
                                    foreach (XElement item in el.Elements())
                                    {
                                        if (!trackValue.ContainsKey(item.Name.ToString()))
                                        {
                                            trackValue.Add(item.Name.ToString(), item.Value);
                                        }
                                    }
                                    _mediaInfoEntity.AudioProperties.Add(countAudio, trackValue);
                                    countAudio++;
                                    break;
                                case texte:
                                    trackValue = new Dictionary<string, string>();
                                    foreach (XElement item in el.Elements())
                                    {
                                        if (!trackValue.ContainsKey(item.Name.ToString()))
                                        {
                                            trackValue.Add(item.Name.ToString(), item.Value);
                                        }
                                    }
                                    _mediaInfoEntity.TextProperties.Add(countText, trackValue);
                                    countText++;
                                    break;
                                case "Menu":
                                    foreach (XElement item in el.Elements())
                                    {
                                        if (!_mediaInfoEntity.MenuProperties.ContainsKey(item.Name.ToString()))
                                        {
                                            _mediaInfoEntity.MenuProperties.Add(item.Name.ToString(), item.Value);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while processing xml file. Path : " + filePath + "=> " + ex.Message);
                _mediaInfoEntity = null;
            }

            // Reached after success or a parse error; File.Delete raises nothing when the file is
            // already gone.
            File.Delete(filePath);

            _isProcessing = false;
            // Signalled last, after the entity is final, so the waiting caller reads a complete
            // result.
            AutoResetEvent.Set();
        }

        public FileInfo GenerateFileInfo()
        {
            FileInfo fileInfo = new FileInfo();

            // Returns null when no entity exists, e.g. after a failed or aborted run or before any
            // run.
            if(_mediaInfoEntity == null)
            {
                return null;
            }

            fileInfo.StreamDetails = new StreamDetails();
            // Video details come from the single merged video dictionary; any value not found is
            // an empty string.
            if (_mediaInfoEntity.VideoProperties.Any())
            {
                StreamDetailsVideo video = new StreamDetailsVideo();
                video.FrameRate = GetVideoParameter("FrameRate");
                video.Codec = GetVideoParameter("CodecID_Hint");
                // For the codec, the hint "AVC HD" becomes "AVC", while "Microsoft" or a missing
                // hint falls back to Format; Format "MPEG Video" with Format_Version "Version 2"
                // becomes "MPEG-2".
                if (video.Codec == "Microsoft") video.Codec = null;
                if (video.Codec == "AVC HD") video.Codec = "AVC";
                if (string.IsNullOrEmpty(video.Codec))
                {
                    video.Codec = GetVideoParameter("Format");
                    if (video.Codec == "MPEG Video" && GetVideoParameter("Format_Version") == "Version 2") video.Codec = "MPEG-2";
                }
                video.Duration = GetVideoParameter("Duration_String2");
                video.Width = GetVideoParameter("Width");
                video.Height = GetVideoParameter("Height");
                video.ColorDepth = GetVideoParameter("BitDepth");
                fileInfo.StreamDetails.Videos.Add(video);
            }
            if (_mediaInfoEntity.AudioProperties.Any())
            {
                // Indices 0 to Count-1 are exactly the keys added while parsing, one
                // StreamDetailsAudio per audio track.
                for (int i = 0; i < _mediaInfoEntity.AudioProperties.Count; i++)
                {
                    StreamDetailsAudio audio = new StreamDetailsAudio();
                    audio.FormatProfile = GetAudioParameter(i, "Format_Profile");
                    audio.Format = GetAudioParameter(i, "Format");
                    audio.UpdateFormat();
                    audio.Language = GetAudioParameter(i, "Language");
                    audio.Channels = GetAudioParameter(i, "Channel_s_");
                    audio.UpdateChannels();
                    fileInfo.StreamDetails.Audios.Add(audio);
                }
            }
            if (_mediaInfoEntity.TextProperties.Any())
            {
                for (int i = 0; i < _mediaInfoEntity.TextProperties.Count; i++)
                {
                    // Only the language is taken from each text track.
                    StreamDetailsSubtitle subtitle = new StreamDetailsSubtitle();
                    subtitle.Language = GetTextParameter(i, "Language");
                    fileInfo.StreamDetails.Subtitles.Add(subtitle);
                }
            }
            return fileInfo;
        }

        /// <summary>
        /// Returns an empty string when the track lacks the parameter; indexList must be an
        /// existing track key.
        /// </summary>
        private string GetTextParameter(int indexList, string searchingParam)
        {
            if (_mediaInfoEntity.TextProperties[indexList].ContainsKey(searchingParam))
            {
                return _mediaInfoEntity.TextProperties[indexList][searchingParam];
            }

            return "";
        }

        private string GetVideoParameter(string searchingParam)
        {
            if (_mediaInfoEntity.VideoProperties.ContainsKey(searchingParam))
            {
                return _mediaInfoEntity.VideoProperties[searchingParam];
            }

            return "";
        }

        private string GetAudioParameter(int indexList, string searchingParam)
        {
            if (_mediaInfoEntity.AudioProperties[indexList].ContainsKey(searchingParam))
            {
                return _mediaInfoEntity.AudioProperties[indexList][searchingParam];
            }

            return "";
        }

        /// <summary>
        /// Returns the parsed entity as it is, null after a failure.
        /// </summary>
        public MediaInfoEntity GetMediaInfoEntity()
        {
            return _mediaInfoEntity;
        }

        /// <summary>
        /// Logs every parsed property at error level, section by section; it expects a parsed
        /// entity, as the loops read its dictionaries directly.
        /// </summary>
        public void DebugData()
        {
            Debug.LogError("MediaInfoEntity Data");

            Debug.LogError("GENERAL");
            foreach (KeyValuePair<string, string> item in _mediaInfoEntity.GeneralProperties)
            {
                Debug.LogError(item.Key + ": " + item.Value);
            }

            Debug.LogError("VIDEO");
            foreach (KeyValuePair<string, string> item in _mediaInfoEntity.VideoProperties)
            {
                Debug.LogError(item.Key + ": " + item.Value);
            }

            Debug.LogError("MENU");
            foreach (KeyValuePair<string, string> item in _mediaInfoEntity.MenuProperties)
            {
                Debug.LogError(item.Key + ": " + item.Value);
            }

            Debug.LogError("AUDIO");
            foreach (KeyValuePair<int, Dictionary<string, string>> list in _mediaInfoEntity.AudioProperties)
            {
                foreach (KeyValuePair<string, string> item in list.Value)
                {
                    Debug.LogError(item.Key + ": " + item.Value);
                }
            }

            Debug.LogError("TEXT");
            foreach (KeyValuePair<int, Dictionary<string, string>> list in _mediaInfoEntity.TextProperties)
            {
                foreach (KeyValuePair<string, string> item in list.Value)
                {
                    Debug.LogError(item.Key + ": " + item.Value);
                }
            }
        }
    }

}
