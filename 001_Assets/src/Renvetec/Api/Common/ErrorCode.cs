/*
 * Result codes carried by every result type in the API. None is 0, the default of a freshly
 * created result.
 */
namespace Renvetec.Api.Common
{
    public enum ErrorCode
    {
        None = 0,
        /// <summary>
        /// The named codes count up from None, so inserting one here shifts the numbers of all that
        /// follow.
        /// </summary>
        Failed,
        Error,
        NetworkError,
        InvalidParameters,
        MissingParameter,
        InvalidApiKey,
        InvalidLogin,
        BadCredentials,
        TooMuchTry,
        ValidationCodeRequired,
        AccountAlreadyExists,
        AlreadyPendingConfirmation,
        TokenNotFound,
        TokenAlreadyInUse,
        TokenAlreadyActivated,
        TokenCannotBeUsed,
        LicenceAlreadyLinkedToAnotherDevice,
        AreaNotAvailableForMedia,

        // Second names of the same value.
        NoError = None,
        Success = None,
        Ok = None,
        Failure = Failed,
    }
}
