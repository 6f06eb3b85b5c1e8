/*
 * Fetches media properties for a file through the Android bridge on Unity's main thread while a
 * worker thread waits. ComputeMediaInfo clears Result, stores the path, raises a flag and then
 * blocks. The next Update starts ComputeCall, which awaits the bridge's JSON string and
 * deserializes it into JavaInfo. It signals the event from its finally block, so the waiter is
 * released whether the call succeeds or throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.Business;
using JsonFx.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Components
{
    public class GetMediaInfoJavaComponent : MonoBehaviour
    {
        public AutoResetEvent AutoResetEvent
        {
            get
            {
                return _autoResetEvent ?? (_autoResetEvent = new AutoResetEvent(false));
            }
        }

        private string _filename;
        private AutoResetEvent _autoResetEvent;
        private bool _hasToCompute;
        public JavaInfo Result;

        private void Start()
        {
            Result = null;
            _filename = null;
        }

        private void Update()
        {
            if (_hasToCompute)
            {
                _hasToCompute = false;
                StartCoroutine(ComputeCall());
            }
        }

        public void ComputeMediaInfo(string path)
        {
            // Cleared first, so an empty or rejected bridge answer leaves Result null instead of
            // the previous file's info.
            Result = null;
            _filename = path;
            _hasToCompute = true;
            AutoResetEvent.WaitOne();
        }

        private IEnumerator ComputeCall()
        {
            AndroidBridge plugin = new AndroidBridge();

            Debug.Log("On est dans le Computecall");
            string fileInfoParsed = "";

            yield return StartCoroutine(plugin.JavaCall(_filename, result => { fileInfoParsed = result; }));

            try
            {
                // An empty string or the literal error answer skips deserialization; Result then
                // stays null, and the log line below throws into the catch.
                if (fileInfoParsed != "" && fileInfoParsed != "Error PathInvalide")
                {
                    Result = JsonReader.Deserialize<JavaInfo>(fileInfoParsed);
                }
                Debug.Log("La Duration est de " + Result.KEY_DURATION);
            }
            catch (Exception ex)
            {
                Debug.LogError("AndroidMediaInfoHelperJAVA" + ex);
            }
            finally
            {
                _filename = null;
                AutoResetEvent.Set();
            }
        }
    }

    /// <summary>
    /// JsonReader fills these by matching JSON member names to the property names, all kept as
    /// strings.
    /// </summary>
    public class JavaInfo
    {
        public string KEY_FRAMERATE { get; set; }
        public string KEY_VIDEO_CODEC { get; set; }
        public string KEY_AUDIO_CODEC { get; set; }
        public string KEY_DURATION { get; set; }
        public string KEY_LANGUAGE { get; set; }
        public string KEY_HEIGHT { get; set; }
        public string KEY_WIDTH { get; set; }
        public string KEY_CHANNEL_COUNT { get; set; }
        public string KEY_SUBTITLE { get; set; }
    }
}
