/*
 * Wraps static calls into a native Android plugin through JNI. Unity code uses it to open links,
 * files and players, manage files, read bookmarks and lock files, toggle startup on boot and
 * compute hashes. The Java class handles and the current activity are looked up lazily once per
 * instance and then reused. Every public method catches exceptions from the native side. Those
 * that return a result fall back to false, null, an empty string or -1 instead. Long native jobs
 * follow a start, poll-each-frame, fetch pattern, and the callback receives null when any step
 * fails.
 */
using Assets.Scripts.Entities.Notification;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Business
{
    class AndroidBridge
    {
        AndroidJavaClass _androidJc;
        /// <summary>
        /// Created on first use and kept for the life of this bridge instance. The fields are not
        /// static, so each new instance looks the classes up again.
        /// </summary>
        AndroidJavaClass AndroidJC
        {
            get
            {
                if (_androidJc == null)
                {
                    _androidJc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                }
                return _androidJc;
            }
        }
        
        AndroidJavaObject _activity;
        /// <summary>
        /// Read from the player class's currentActivity static field. Each call evaluates Activity
        /// inside its own try, so a failure here is caught like any other native error.
        /// </summary>
        AndroidJavaObject Activity
        {
            get
            {
                if (_activity == null)
                {
                    _activity = AndroidJC.GetStatic<AndroidJavaObject>("currentActivity");
                }
                return _activity;
            }
        }

        AndroidJavaClass _bridge;
        AndroidJavaClass Bridge
        {
            get
            {
                if (_bridge == null)
                {
                    _bridge = new AndroidJavaClass("com.elvenix.zmc4k.pluginandroid.Bridge");
                }
                return _bridge;
            }
        }


        AndroidJavaClass _openSubtitles;
        AndroidJavaClass OpenSubtitles
        {
            get
            {
                if (_openSubtitles == null)
                {
                    _openSubtitles = new AndroidJavaClass("com.elvenix.zmc4k.pluginandroid.OpenSubtitles");
                }
                return _openSubtitles;
            }
        }

        public void GotoUrlWithDefaultAndroidApp(string url)
        {
            try
            {
                Bridge.CallStatic("GotoUrlWithDefaultAndroidApp", Activity, url);
            }
            catch(Exception ex)
            {
                Debug.LogException(ex);
            }
        }

		/// <summary>
		/// Returns false both when startup is off and when the native call fails, so the two cases
		/// cannot be told apart.
		/// </summary>
		public bool GetStartUpOnBoot()
		{
			try
			{
				return Bridge.CallStatic<bool>("GetStartup", Activity);
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
				return false;
			}
		}

        public void SetStartUpOnBoot(bool startOnBoot)
        {
            try
            {
                // The flag crosses JNI as an int: 1 for on, 0 for off.
                Bridge.CallStatic("SetStartup", Activity, startOnBoot ? 1 : 0);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }


        /// <summary>
        /// Null means the native call threw; the value is logged before it is returned.
        /// </summary>
        public string GetCurrentAndroidDeviceUserEmail()
        {
            try
            {
                var value = Bridge.CallStatic<string>("GetCurrentAndroidDeviceUserEmail", Activity);
                Debug.Log("CurrentAndroidDeviceUserEmail : " + value);
                return value;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Starts the native path request, polls IsPathNativeAvailable once per frame until it
        /// reports true, then fetches the result. A failure at any of the three steps passes null
        /// to onResult and ends the coroutine. The poll has no time limit.
        /// </summary>
        public IEnumerator GetFilePathFromNativeAndroid(Action<string> onResult)
        {
            try
            {
                Bridge.CallStatic("GetPathFromNativeRequest", Activity);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                if (onResult != null)
                    onResult(null);
                yield break;
            }
            
            var isCompleted = false;
            while (!isCompleted)
            {
                try
                {
                    isCompleted = Bridge.CallStatic<bool>("IsPathNativeAvailable");
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    if (onResult != null)
                        onResult(null);
                    yield break;
                }

                yield return null;
            }

            try
            {
                var value = Bridge.CallStatic<string>("GetPathFromNativeResult");
                if (onResult != null)
                    onResult(value);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                if (onResult != null)
                    onResult(null);
            }
        }

        /// <summary>
        /// Follows the same start, poll, fetch sequence as GetFilePathFromNativeAndroid, but
        /// against the subtitles hashing class. path goes only to ComputeStart, and ComputeHash
        /// reads the finished hash.
        /// </summary>
        public IEnumerator GetHashEnum(Action<string> onActionHash, string path)
        {
            try
            {
                OpenSubtitles.CallStatic("ComputeStart", path);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                if (onActionHash != null)
                    onActionHash(null);
                yield break;
            }

            var isCompleted = false;
            while (!isCompleted)
            {
                try
                {
                    isCompleted = OpenSubtitles.CallStatic<bool>("IsHashCompleted");
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    if (onActionHash != null)
                        onActionHash(null);
                    yield break;
                }

                yield return null;
            }

            try
            {
                var value = OpenSubtitles.CallStatic<string>("ComputeHash");
                if (onActionHash != null)
                    onActionHash(value);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                if (onActionHash != null)
                    onActionHash(null);
            }

        }

        /// <summary>
        /// Unlike the other waits, this do-while yields a frame before its first
        /// IsMediaActionRunning check. A failing check only stops the wait, and the result is still
        /// read afterwards. fileInfoParsed is called without a null check, so callers must pass
        /// one.
        /// </summary>
        public IEnumerator JavaCall(string filename, Action<string> fileInfoParsed)
        {
            Debug.LogError("***** JavaCall ");
            Debug.LogError("AndroidMediaInfoHelperJAVA MediaAction");
            try
            {
                Bridge.CallStatic("MediaAction", filename);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                fileInfoParsed(null);
                yield break;
            }

            bool isrunning = true;
		    do {
                Debug.LogError("***** JavaCall Waiting ");
                yield return null;
                try
                {
			        isrunning = Bridge.CallStatic<bool>("IsMediaActionRunning");
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    break;
                }
            } while (isrunning);
			
		    Debug.LogError("AndroidMediaInfoHelperJAVA GetMediaAction");
		    // A failed read hands null to the callback.
		    string value = null;
		    try
		    {
			    value = Bridge.CallStatic<string>("GetMediaAction");
		    }
		    catch (Exception ex)
		    {
			    Debug.LogError(ex);
		    }
		    fileInfoParsed(value);
	    }

        /// <summary>
        /// False covers both a native false and any exception; the exception is swallowed without
        /// logging.
        /// </summary>
        public bool PlayMP4WithDefaultPlayer(string filePath)
        {
            try
            {
                return Bridge.CallStatic<bool>("PlayMP4WithDefaultPlayer", Activity, filePath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only means the native call returned without throwing, not that the playback state
        /// changed.
        /// </summary>
        public bool TogglePause()
        {
            try
            {
                Bridge.CallStatic("TogglePause", Activity);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the four arrays to the native side together with the copy options, the task id
        /// and the indice/max pair. Returns true once the native call returns, and false on any
        /// exception, including one from the frame push.
        /// </summary>
        public bool PasteFiles(string[] sourceFolders, string[] destinationFolders, string[] sourceFiles, string[] destinationFiles, bool keepOriginalFiles, bool isCutOperation, string taskId, int indice, int max)
        {
            try
            {
                // A local JNI frame holds the references created while passing the string arrays;
                // PopLocalFrame frees them, also when the call throws.
                AndroidJNI.PushLocalFrame(400);

                try
                {
                    Bridge.CallStatic("PasteFiles", Activity, sourceFolders, destinationFolders, sourceFiles, destinationFiles, keepOriginalFiles, isCutOperation, taskId, indice, max);
                }
                finally
                {
                    AndroidJNI.PopLocalFrame(IntPtr.Zero);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteFiles(string[] files)
        {
            try
            {
                // Same local frame pairing as PasteFiles, with room for 200 references.
                AndroidJNI.PushLocalFrame(200);
                try
                {
                    Bridge.CallStatic("DeleteFiles", Activity, files);
                }
                finally
                {
                    AndroidJNI.PopLocalFrame(IntPtr.Zero);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool RenameFile(string oldPath, string newPath)
        {
            try
            {
                // Equal paths succeed without a native call. This includes two nulls or two empty
                // strings, because the empty check comes afterwards. Example: ("a", "a") returns
                // true, while (null, "b") returns false.
                if (oldPath == newPath)
                {
                    return true;
                }
                if (string.IsNullOrEmpty(oldPath) || string.IsNullOrEmpty(newPath))
                {
                    return false;
                }
                Bridge.CallStatic("RenameFile", Activity, oldPath, newPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CreateNewFolder(string folderpath)
        {
            try
            {
                // A null or empty path is refused before it reaches the native side.
                if (string.IsNullOrEmpty(folderpath))
                {
                    return false;
                }
                Bridge.CallStatic("CreateNewFolder", Activity, folderpath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool OpenFile(string filePath)
        {
            try
            {
                Bridge.CallStatic("OpenFile", Activity, filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CancelFileTask(string taskId)
        {
            try
            {
                Bridge.CallStatic("CancelFileTask", Activity, taskId);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns -1 when the native call throws.
        /// </summary>
        public float GetBookmarkPercentage(string mountPath)
        {
            try
            {
                return Bridge.CallStatic<float>("GetBookmarkPercentage", mountPath);
            }
            catch
            {
                return -1f;
            }
        }

        /// <summary>
        /// Failure is signalled here by an empty string, not null.
        /// </summary>
        public string GetBookmarkValues(string mountPath)
        {
            try
            {
                return Bridge.CallStatic<string>("GetBookmarkValues", mountPath);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Both lock calls pass a constant true to the native method. They return false when it
        /// throws as well as when it reports false.
        /// </summary>
        public bool GetLockFile()
        {
            try
            {
                return Bridge.CallStatic<bool>("GetLockFile", true);
            }
            catch (Exception ex)
            {
				Debug.LogException(ex);

                return false;
            }
        }

        public bool TryReleaseLockFile()
        {
            try
            {
                return Bridge.CallStatic<bool>("TryReleaseLockFile", true);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);

                return false;
            }
        }
        /// <summary>
        /// The native timer comes back as a string; null means the call threw.
        /// </summary>
        public string GetTimerScreenSaver()
        {
            try
            {
                return Bridge.CallStatic<string>("GetScreenSaverTimer", Activity);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            return null;
        }
    }
}
