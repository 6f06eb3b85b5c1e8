/*
 * Builds the requests for the cloud service: accounts, validation codes, device licences, tokens,
 * support, sharing and database backup. Every request gets only the API key from Prepare. Callers
 * pass the account key and the collection themselves; ContactSupport alone reads the key from
 * RenvetecBusiness. Everything then goes through the shared Get with a fixed HTTPS-port address.
 */
using System;
using System.Collections;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Client of the cloud API (accounts, licences, support, database backup). Its answers are
    /// never written to the request cache: they hold keys and licences, and in offline mode every
    /// call gets null.
    /// </summary>
    class RenvetecCloudClient : AbstractZappitiClient
    {
        private const string CloudHost = "cloud.mediacenter.example";
        private const int CloudPort = 443;

        /// <summary>
        /// Unlike RenvetecClient.Api, this never returns null, because the host and port are
        /// constants.
        /// </summary>
        private static string Api
        {
            get { return string.Format(ApiCloudFormat, CloudHost, CloudPort); }
        }

        /// <summary>
        /// Only the API key is set here; AuthKey and Collection stay as each method sets them.
        /// </summary>
        private static T Prepare<T>(T request) where T : CloudRequest
        {
            request.ApiKey = ApiKey;
            return request;
        }

        /// <summary>
        /// Short timeout and no timeout popup: callers read a null result as "cloud unreachable".
        /// </summary>
        public static IEnumerator IsAlive(Action<IsAliveResult> onResult)
        {
            return Get(Api, Prepare(new IsAliveRequest()), onResult, 10, false, false);
        }

        public static IEnumerator Auth(string email, string password, Action<AuthResult> onResult)
        {
            return Get(Api, Prepare(new AuthRequest() { Email = email, Password = password }), onResult, useCache: false);
        }

        public static IEnumerator ValidationCode(string email, string code, Action<ValidationCodeResult> onResult)
        {
            return Get(Api, Prepare(new ValidationCodeRequest() { Email = email, Code = code }), onResult, useCache: false);
        }

        public static IEnumerator CreateAccount(string email, string password, string firstName, string lastName, Action<RegisterResult> onResult)
        {
            return Get(Api, Prepare(new CreateAccountRequest() { Email = email, Password = password, FirstName = firstName, LastName = lastName }), onResult, useCache: false);
        }

        /// <summary>
        /// The licence is looked up by account key, device and token; its answer is never cached.
        /// </summary>
        public static IEnumerator GetDeviceLicence(Guid authKey, string deviceId, string token, Action<DeviceLicenceResult> onResult)
        {
            return Get(Api, Prepare(new GetDeviceLicenceRequest() { AuthKey = authKey, DeviceId = deviceId, Token = token }), onResult, useCache: false);
        }

        public static IEnumerator ActivateToken(Guid authKey, string token, string deviceId, Action<ErrorCodeResult> onResult)
        {
            return Get(Api, Prepare(new ActivateTokenRequest() { AuthKey = authKey, Token = token, DeviceId = deviceId }), onResult, useCache: false);
        }

        public static IEnumerator ContactSupport(Action<ContactSupportResult> onResult)
        {
            // Uses the account key of the signed-in session rather than one passed in by the
            // caller.
            return Get(Api, Prepare(new ContactSupportRequest() { AuthKey = RenvetecBusiness.Instance.AuthKey }), onResult, useCache: false);
        }

        public static IEnumerator SaveDatabaseInCloud(Guid authKey, string collection, Action<SaveDatabaseInCloudResult> onResult)
        {
            // Passes 120 by position, a larger value than IsAlive's 10, for a backup that can take
            // longer than the other calls.
            return Get(Api, Prepare(new SaveDatabaseInCloudRequest() { AuthKey = authKey, Collection = collection }), onResult, 120, false);
        }

        public static IEnumerator Share(Guid authKey, string collection, string email, Action<ErrorCodeResult> onResult)
        {
            return Get(Api, Prepare(new ShareRequest() { AuthKey = authKey, Collection = collection, Email = email }), onResult, useCache: false);
        }
    }
}
