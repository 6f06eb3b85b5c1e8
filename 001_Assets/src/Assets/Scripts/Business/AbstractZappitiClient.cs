/*
 * Sends API requests as JSON bodies and caches the raw response bytes on disk, keyed by a SHA-1 of
 * the function name plus the request JSON. The typed Get takes the function name from the request
 * type, hands off to the byte-level Get coroutine, and turns the returned bytes into a string or a
 * deserialized object. The byte-level Get reads from the cache when the configuration is offline.
 * Otherwise it runs the HTTP call on a worker thread and yields one frame at a time until the call
 * ends, then passes the bytes on and saves them. Callers must drive the returned enumerator as a
 * Unity coroutine for the request to run.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Assets.Scripts.Controllers;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Assets.Scripts.Business
{
    abstract class AbstractZappitiClient
    {
        protected static readonly Guid ApiKey = new Guid("00000000-0000-0000-0000-000000000000");
        protected const string ApiLocalFormat = "http://{0}:{1}/api/1.2/";
        protected const string ApiCloudFormat = "https://{0}:{1}/api/1.2/";

        public static Guid GetApiKey()
        {
            return ApiKey;
        }

        protected static RenvetecBusiness ZappitiBusiness => RenvetecBusiness.Instance;

        /// <summary>
        /// Null or empty responses are not written, so a failed call leaves any earlier cached
        /// entry in place. Menu and Media responses go to their own folder, and every other
        /// function uses the general request cache. The file name is the same hash that the offline
        /// read recomputes.
        /// </summary>
        private static void SaveRequestCache(string json, byte[] result, string function)
        {
            if (result == null || result.Length == 0)
                return;

            var path = BusinessPath.RequestCachePath;
            if ("Menu".Equals(function) || "Media".Equals(function))
            {
                path = BusinessPath.MediaMenuRequestCachePath;
            }

            File.WriteAllBytes(Path.Combine(path, Sha1Helper.ComputeSHA1FromUTF8(function + json)), result);
        }

        /// <summary>
        /// Checks the general cache first, then the Menu/Media folder, so a hash can be read
        /// without knowing which folder wrote it; returns null when neither folder holds it.
        /// </summary>
        private static byte[] GetRequestCache(string hashname)
        {
            if (File.Exists(Path.Combine(BusinessPath.RequestCachePath, hashname)))
            {
                return File.ReadAllBytes(Path.Combine(BusinessPath.RequestCachePath, hashname));
            }
            if (File.Exists(Path.Combine(BusinessPath.MediaMenuRequestCachePath, hashname)))
            {
                return File.ReadAllBytes(Path.Combine(BusinessPath.MediaMenuRequestCachePath, hashname));
            }
            return null;
        }

        private static IEnumerator EmptyCoroutine()
        {
            yield break;
        }

        /// <summary>
        /// This overload has no yield, so the empty-api check and its null callback run as soon as
        /// it is called, not when the coroutine starts. Example: a MenuRequest argument gives the
        /// function name "Menu", so the URL is api + "Menu" and the response is cached in the
        /// Menu/Media folder.
        /// </summary>
        protected static IEnumerator Get<T, TRequest>(string api, TRequest request, Action<T> onGet, int timeout = 20, bool useCache = true, bool displayError = true, bool showLoadingBar = false) where T : class
        {
            if (string.IsNullOrEmpty(api))
            {
                if (onGet != null)
                    onGet.Invoke(default(T));
                return EmptyCoroutine();
            }

            string function = request.GetType().Name.Replace("Request", string.Empty);

            return Get(
                 api,
                 function,
                 request,
                 (data) =>
                 {

                     // When the byte-level call hands back null, onGet is not invoked at all.
                     if (data != null)
                     {
                         T result = default(T);
                         try
                         {
                             var str = Encoding.UTF8.GetString(data);
                             Debug.Log(function + " : " + str);

                             // A string target gets the raw text, and any other type goes through
                             // JsonReader. If decoding throws, result stays null and onGet still
                             // receives that null.
                             if (typeof(T) == typeof(string))
                             {
                                 result = str as T;
                             }
                             else
                             {
                                 result = JsonReader.Deserialize<T>(str);
                             }
                       
                         }
                         catch (Exception ex)
                         {
                             Debug.LogException(ex);
                         }
                         // The callback runs in its own try, so an exception thrown by caller code
                         // is logged instead of ending the coroutine.
                         try
                         {
                             if (onGet != null)
                                 onGet.Invoke(result);
                         }
                         catch (Exception ex)
                         {
                             Debug.LogException(ex);
                         }
                     }
                 }, timeout, useCache, displayError, showLoadingBar);
        }

        /// <summary>
        /// This is an iterator, so nothing runs, not even the stopwatch, until the caller starts
        /// enumerating it.
        /// </summary>
        protected static IEnumerator Get<TRequest>(string api, string function, TRequest request, Action<byte[]> onGet, int timeout, bool useCache = true, bool displayError = true, bool showLoadingBar = false)
        {
            var stop = new Stopwatch();
            stop.Start();

            var url = api + function;

            var json = JsonWriter.Serialize(request);
            // The body is sent as UTF-8, as application/json expects and as the cache key is hashed.
            byte[] data = Encoding.UTF8.GetBytes(json);

            // Offline mode never touches the network and never writes the cache; on a cache miss
            // onGet gets null.
            if (ZappitiBusiness.Configuration.IsOffline)
            {
                 var fromCache = GetRequestCache(Sha1Helper.ComputeSHA1FromUTF8(function + json));
                 onGet(fromCache);
            }
            else
            {
                Debug.Log(url + "\n" + json);
                byte[] response = null;
                var headers = new System.Collections.Generic.Dictionary<HttpRequestHeader, string>();
                headers.Add(HttpRequestHeader.Accept, "application/json");
                // The blocking request runs on a worker thread. The closure fills response, which
                // is read only after the wait enumerator has finished.
                var thread = new ThreadedMethod(() =>
                {
                    var webrequest = new WebRequestHelper();

                    if (showLoadingBar)
                    {
                        long size = 0;
                        webrequest.OnStart += (l) => { size = l; };
                        webrequest.OnProgress += (l) => { RootController.Instance.SetLoadingBarValue(l, size, url); };
                    }  
                    // timeout is in seconds and is converted here to milliseconds, so the default
                    // 20 becomes 20000.
                    response = webrequest.GetData(url, null, data, timeout * 1000, "application/json", headers);
                });
                var get = thread.WaitThreadOver();

                while (get.MoveNext())
                {
                    yield return null;
                }

                stop.Stop();
                // A null response counts as a timeout only when at least timeout seconds have
                // passed. In that case onGet is skipped, nothing is cached, and the timeout
                // message is shown if displayError is set. A faster null falls through and is
                // passed to onGet.
                if (response == null)
                {
                    if (stop.Elapsed.TotalSeconds >= timeout)
                    {
                        UnityEngine.Debug.LogWarning("Timeout : " + url);

                        if (displayError)
                            ZappitiBusiness.DisplayTimeoutOnCurrentContext();
                        yield break;
                    }
                }

                UnityEngine.Debug.LogWarning(function + " : " + stop.Elapsed + " Error : " + (response == null));

                if (onGet != null)
                    onGet.Invoke(response);

                if (useCache)
                    SaveRequestCache(json, response, function);
            }


        }

    }
}
