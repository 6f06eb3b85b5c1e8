using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Services.StartVideo;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using JsonFx.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.API
{
    /// <summary>
    /// The remote-control API of this player, on port 8990 of every interface: a POST to
    /// /{Function} with the JSON of {Function}Request is answered with the JSON of
    /// {Function}Result (the last segment of the path is the function, so /api/1.2/Press as
    /// RenvetecRemoteControlClient posts it is Press). /StartVideo takes the fields of
    /// StartVideoExRequest, as AbstractPlayerHelper.PlayRemote posts them. The listener threads
    /// hand each call that needs the main thread to this component, which answers it there.
    /// </summary>
    public class LocalApiServer : MonoBehaviour
    {
        public const int Port = 8990;
        private const int AnswerTimeoutMilliseconds = 30000;

        private static readonly object Lock = new object();
        private static readonly Queue<ApiCall> Calls = new Queue<ApiCall>();
        // One listener for the process; the newest root's component answers the calls.
        private static HttpListener _listener;

        private class ApiCall
        {
            public string Function;
            public object Request;
            public object Result;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        private void Awake()
        {
            lock (Lock)
            {
                if (_listener != null)
                {
                    return;
                }

                try
                {
                    var listener = new HttpListener();
                    listener.Prefixes.Add("http://*:" + Port + "/");
                    listener.Start();
                    _listener = listener;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    return;
                }
            }

            new Thread(Listen) { IsBackground = true, Name = "LocalApiServer" }.Start();
        }

        private static void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(k => Serve(context));
            }
        }

        /// <summary>
        /// The answer to the call, or null at the timeout. A start is answered once the player is
        /// asked to play, as the native player then pauses the main thread.
        /// </summary>
        private static object Wait(ApiCall call)
        {
            for (var waited = 0; waited < AnswerTimeoutMilliseconds; waited += 50)
            {
                if (call.Done.Wait(50))
                {
                    return call.Result;
                }

                if (call.Request is StartVideoExRequest && StartVideoService.UiMediaPath != null)
                {
                    return new StartVideoExResult();
                }
            }
            return null;
        }

        private static Type RequestType(string function)
        {
            // StartVideo is posted with the fields of StartVideoExRequest.
            if (function == "StartVideo")
            {
                return typeof(StartVideoExRequest);
            }

            return typeof(LocalApiServer).Assembly.GetType(typeof(LocalApiServer).Namespace + "." + function + "Request");
        }

        private static Type ResultType(string function)
        {
            return typeof(LocalApiServer).Assembly.GetType(typeof(LocalApiServer).Namespace + "." + function + "Result");
        }

        /// <summary>
        /// On a listener thread: 404 for an unknown function, 400 for a body that is not the
        /// request's JSON, 503 when the main thread did not answer in time.
        /// </summary>
        private static void Serve(HttpListenerContext context)
        {
            var status = 200;
            string json = null;
            try
            {
                var function = context.Request.Url.Segments.Last().Trim('/');
                var requestType = RequestType(function);
                if (requestType == null)
                {
                    status = 404;
                }
                else
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    object request = null;
                    try
                    {
                        request = string.IsNullOrWhiteSpace(body)
                            ? Activator.CreateInstance(requestType)
                            : typeof(JsonReader).GetMethod("Deserialize").MakeGenericMethod(requestType).Invoke(null, new object[] { body });
                    }
                    catch (Exception)
                    {
                        status = 400;
                    }

                    if (request != null)
                    {
                        var call = new ApiCall { Function = function, Request = request };
                        // Refusals and the answers that must come while the native player pauses
                        // the main thread are given here; the others wait for the main thread.
                        call.Result = Refusal(call) ?? AnswerNow(call);
                        if (call.Result == null)
                        {
                            lock (Lock)
                            {
                                Calls.Enqueue(call);
                            }
                        }
                        else
                        {
                            call.Done.Set();
                        }

                        var result = Wait(call);
                        if (result != null)
                        {
                            json = JsonWriter.Serialize(result);
                        }
                        else
                        {
                            status = 503;
                        }
                    }
                    else if (status == 200)
                    {
                        status = 400;
                    }
                }

                context.Response.StatusCode = status;
                if (json != null)
                {
                    var data = Encoding.UTF8.GetBytes(json);
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void Update()
        {
            while (true)
            {
                ApiCall call;
                lock (Lock)
                {
                    if (Calls.Count == 0)
                    {
                        return;
                    }
                    call = Calls.Dequeue();
                }

                StartCoroutine(Answer(call));
            }
        }

        /// <summary>
        /// Runs the handler; an exception answers Failed.
        /// </summary>
        private IEnumerator Answer(ApiCall call)
        {
            var work = Handle(call);
            while (true)
            {
                object current;
                try
                {
                    if (!work.MoveNext())
                    {
                        break;
                    }
                    current = work.Current;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    call.Result = Failure(call.Function, ErrorCode.Failed);
                    break;
                }
                yield return current;
            }

            call.Done.Set();
        }

        /// <summary>
        /// The result of the function carrying only that error code (PictureResult has none).
        /// </summary>
        private static object Failure(string function, ErrorCode errorCode)
        {
            var result = Activator.CreateInstance(ResultType(function == "StartVideo" ? "StartVideoEx" : function));
            var property = result.GetType().GetProperty("ErrorCode");
            if (property != null)
            {
                property.SetValue(result, errorCode, null);
            }
            return result;
        }

        /// <summary>
        /// Every request but Swagger carries the key the clients send, and needs the user that this
        /// run signed in, behind the licence check; null when the request may be answered.
        /// </summary>
        private static object Refusal(ApiCall call)
        {
            if (call.Function == "Swagger")
            {
                return null;
            }

            var apiKey = (Guid)call.Request.GetType().GetProperty("ApiKey").GetValue(call.Request, null);
            if (apiKey != AbstractZappitiClient.GetApiKey())
            {
                return Failure(call.Function, ErrorCode.BadApiKey);
            }

            var controller = RenvetecController.Instance;
            if (controller == null || !controller.IsSignedIn || RenvetecBusiness.Instance.AuthKey == Guid.Empty)
            {
                return Failure(call.Function, ErrorCode.NotLogged);
            }
            return null;
        }

        /// <summary>
        /// On the listener thread: whether a video plays, a start refused while one plays, and a
        /// key press handed to the player and counted as user activity. Null for the others.
        /// </summary>
        private static object AnswerNow(ApiCall call)
        {
            switch (call.Function)
            {
                case "IsPlaying":
                    return new IsPlayingResult { IsPlaying = StartVideoService.UiMediaPath != null };
                case "StartVideo":
                case "StartVideoEx":
                    return StartVideoService.UiMediaPath != null ? new StartVideoExResult { ErrorCode = ErrorCode.Exist } : null;
                case "Press":
                    var press = (PressRequest)call.Request;
                    new RenvetecPluginFirmwareBridge().PressKey(press.Key, press.Count);
                    RootController.Instance.CountUserActivity();
                    return new PressResult();
                default:
                    return null;
            }
        }

        private IEnumerator Handle(ApiCall call)
        {
            var configuration = RenvetecBusiness.Instance.Configuration;
            switch (call.Function)
            {
                case "Swagger":
                    call.Result = Swagger();
                    break;
                case "IsAlive":
                    call.Result = new IsAliveResult();
                    break;
                case "LastMedia":
                    call.Result = new LastMediaResult { Media = ApiHelper.Convert(LastVideoPlayedInfo.Media) };
                    break;
                case "ConnectionDetails":
                    call.Result = new ConnectionDetailsResult
                    {
                        AuthKey = configuration.AuthKey,
                        Collection = configuration.LastCollectionUsed,
                        ServerIp = configuration.Ip,
                        ServerPort = configuration.Port,
                        Email = configuration.Email
                    };
                    break;
                case "Media":
                    GetMediaResult media = null;
                    yield return StartCoroutine(RenvetecClient.GetMedia(((MediaRequest)call.Request).Id, k => media = k));
                    call.Result = media == null || media.ErrorCode != Renvetec.Api.Common.ErrorCode.None
                        ? new MediaResult { ErrorCode = ErrorCode.Failed }
                        : new MediaResult { Media = ApiHelper.Convert(media.Media) };
                    break;
                case "Menu":
                    var menuRequest = (MenuRequest)call.Request;
                    Renvetec.Api.Common.Results.MenuResult menu = null;
                    yield return StartCoroutine(RenvetecClient.GetMenu(menuRequest.Id, ApiHelper.Convert(menuRequest.Type), RenvetecBusiness.Instance.IsParentalControlActive, k => menu = k));
                    call.Result = menu == null || menu.ErrorCode != Renvetec.Api.Common.ErrorCode.None
                        ? new MenuResult { ErrorCode = ErrorCode.Failed }
                        : new MenuResult { Menu = ApiHelper.Convert(menu.Menu) };
                    break;
                case "Picture":
                    yield return StartCoroutine(Picture((PictureRequest)call.Request, call));
                    break;
                case "StartVideo":
                case "StartVideoEx":
                    yield return StartCoroutine(StartVideo((StartVideoExRequest)call.Request, call));
                    break;
                case "LaunchApp":
                    call.Result = new LaunchAppResult { ErrorCode = LaunchApp(((LaunchAppRequest)call.Request).ApplicationName) };
                    break;
                case "CheckRenvetecService":
                    call.Result = new CheckRenvetecServiceResult { ErrorCode = IsServiceInstalled() ? ErrorCode.None : ErrorCode.NotInstalled };
                    break;
                case "InstallRenvetecService":
                    // The offer to download the companion, as at start-up.
                    if (IsServiceInstalled())
                    {
                        call.Result = new InstallRenvetecServiceResult { ErrorCode = ErrorCode.Exist };
                        break;
                    }
                    RootController.Instance.StartCoroutine(RootController.Instance.TestRenvetecService());
                    call.Result = new InstallRenvetecServiceResult();
                    break;
                case "StartRenvetecService":
                    // The player starts the installed companion with the system; there is no call to start it from here.
                    call.Result = new StartRenvetecServiceResult { ErrorCode = IsServiceInstalled() ? ErrorCode.None : ErrorCode.NotInstalled };
                    break;
                default:
                    call.Result = Failure(call.Function, ErrorCode.Failed);
                    break;
            }
        }

        /// <summary>
        /// The companion package on the player.
        /// </summary>
        private static bool IsServiceInstalled()
        {
            return new RenvetecPluginFirmwareBridge().IsPackageInstalled(AppPackages.Service);
        }

        /// <summary>
        /// Plays on this player: the DatabasePath of a StartVideoExRequest (its share mounted with
        /// the sender's Folder), or the media MediaId of the current collection. Exist while a
        /// video plays here, Failed when the path cannot be mounted or the video cannot start.
        /// </summary>
        private IEnumerator StartVideo(StartVideoExRequest request, ApiCall call)
        {
            call.Result = new StartVideoExResult { ErrorCode = ErrorCode.Failed };
            if (StartVideoService.UiMediaPath != null)
            {
                call.Result = new StartVideoExResult { ErrorCode = ErrorCode.Exist };
                yield break;
            }

            var databasePath = request.DatabasePath;
            Renvetec.Api.Common.Media media = null;
            if (string.IsNullOrEmpty(databasePath))
            {
                GetMediaResult found = null;
                yield return StartCoroutine(RenvetecClient.GetMedia(request.MediaId, k => found = k));
                if (found == null || found.Media == null)
                {
                    yield break;
                }
                media = found.Media;
                databasePath = media.Path;
            }

            var pathHelper = PathHelperFactory.Create();
            // Mounted first with the sender's login; the path lookup below reuses that mount.
            if (request.Folder != null)
            {
                yield return StartCoroutine(pathHelper.MountAndGetContextualPath(request.Folder, k => { }));
            }

            MountResult mount = null;
            yield return StartCoroutine(pathHelper.GetContextualMediaPathCoroutine(databasePath, true, k => mount = k));
            if (mount == null || mount.MountErrorCode != MountErrorCode.Mounted)
            {
                yield break;
            }

            if (media != null)
            {
                LastVideoPlayedInfo.Set(mount.MountedPath, null, media);
            }

            PlayNatifResult played = null;
            StartCoroutine(PlayerHelperFactory.Create().PlayNatif(mount.MountedPath, AbstractPathHelper.GetUiPath(databasePath), k => played = k, request.MediaId));
            // Answered once the player is asked to play (the helper then waits for the end of the
            // video), or when the helper gives up.
            while (played == null && StartVideoService.UiMediaPath == null)
            {
                yield return null;
            }
            call.Result = new StartVideoExResult { ErrorCode = played == null || played.IsVideoStarted ? ErrorCode.None : ErrorCode.Failed };
        }

        /// <summary>
        /// The picture of that hash from the picture cache, downloaded there first at the theme's
        /// movie synopsis size when missing. Data is null when there is none.
        /// </summary>
        private IEnumerator Picture(PictureRequest request, ApiCall call)
        {
            var settings = RenvetecBusiness.Instance.ThemeSettings == null ? null : RenvetecBusiness.Instance.ThemeSettings.MovieSynopsisSettings;
            if (CachedPicture(request) == null && settings != null)
            {
                var poster = request.Type == Business.Pictures.PictureTypeEnum.Poster;
                yield return StartCoroutine(RenvetecBusiness.Instance.GetSprite(request.Hash, request.Type,
                    poster ? settings.PosterWidth : settings.BackgroundWidth, poster ? settings.PosterHeight : settings.BackgroundHeight, k => { }));
            }

            var path = CachedPicture(request);
            call.Result = new PictureResult { Data = path == null ? null : File.ReadAllBytes(path) };
        }

        /// <summary>
        /// Cached pictures are named "{width}x{height}_{hash}" in the folder of their type.
        /// </summary>
        private static string CachedPicture(PictureRequest request)
        {
            var folder = BusinessPath.GetContextualPath(request.Type.ToString());
            if (string.IsNullOrEmpty(request.Hash) || !Directory.Exists(folder))
            {
                return null;
            }

            var name = Path.GetFileName(request.Hash);
            return Directory.GetFiles(folder).FirstOrDefault(k =>
            {
                var file = Path.GetFileName(k);
                return file.Substring(file.IndexOf('_') + 1) == name;
            });
        }

        /// <summary>
        /// Opens one of the applications this program holds (RenvetecApplication). Opening one is
        /// what a valid licence allows, so nothing opens without it.
        /// </summary>
        private static ErrorCode LaunchApp(string applicationName)
        {
            RenvetecApplication application;
            if (string.IsNullOrEmpty(applicationName) || !Enum.TryParse(applicationName, true, out application) || !RenvetecBusiness.Instance.IsLicenceValid)
            {
                return ErrorCode.Failed;
            }

            switch (application)
            {
                case RenvetecApplication.RenvetecMediaCenter:
                    if (!(RootController.Instance.CurrentApplication is RenvetecController))
                    {
                        RootController.Instance.InstanciateRenvetecMediaCenterController();
                    }
                    return ErrorCode.None;
                case RenvetecApplication.RenvetecExplorer:
                    RootController.Instance.InstanciateRenvetecExplorerController();
                    return ErrorCode.None;
                default:
                    return ErrorCode.Failed;
            }
        }

        /// <summary>
        /// A swagger description built from the request and result types and their descriptions.
        /// </summary>
        private static object Swagger()
        {
            var paths = new SortedDictionary<string, object>();
            foreach (var type in typeof(LocalApiServer).Assembly.GetTypes().Where(k => k.Namespace == typeof(LocalApiServer).Namespace && k.Name.EndsWith("Request")))
            {
                var function = type.Name.Substring(0, type.Name.Length - "Request".Length);
                var description = type.GetCustomAttribute<DescriptionAttribute>();
                var result = ResultType(function);
                paths["/" + function] = new Dictionary<string, object>
                {
                    {
                        "post", new Dictionary<string, object>
                        {
                            { "summary", description != null ? description.Description : function },
                            { "parameters", type.GetProperties().Select(k => new Dictionary<string, object> { { "name", k.Name }, { "type", k.PropertyType.Name } }).ToArray() },
                            { "responses", result == null ? new string[0] : result.GetProperties().Select(k => k.Name).ToArray() }
                        }
                    }
                };
            }

            return new Dictionary<string, object>
            {
                { "swagger", "2.0" },
                { "info", new Dictionary<string, object> { { "title", "Remote-control API" }, { "version", "1.0" } } },
                { "basePath", "/" },
                { "paths", paths }
            };
        }
    }
}
