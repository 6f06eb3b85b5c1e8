/*
 * Request bodies for the media server. Every one inherits ApiKey, AuthKey and Collection from
 * ServerRequest, so each call carries both keys and names the collection it works on. Each
 * subclass adds only its own arguments.
 */
using System;

namespace Renvetec.Api.Common
{
    // Requests to the media server. The function called is the type name without "Request".

    public abstract class ServerRequest
    {
        public Guid ApiKey { get; set; }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }
    }

    /// <summary>
    /// IsParentalControlActive goes with every menu request, so the caller states the parental
    /// setting on each call.
    /// </summary>
    public class MenuRequest : ServerRequest
    {
        public Guid Id { get; set; }

        public MenuType Type { get; set; }

        public bool IsParentalControlActive { get; set; }
    }

    public class GetStateRequest : ServerRequest
    {
        /// <summary>
        /// Ticks of the last state known to the client.
        /// </summary>
        public long Since { get; set; }
    }

    /// <summary>
    /// Empty subclasses like this one send only the three shared values.
    /// </summary>
    public class GetSettingsRequest : ServerRequest
    {
    }

    public class GetCollectionStatsRequest : ServerRequest
    {
    }

    public class ShareFolderRequest : ServerRequest
    {
        public Folder Folder { get; set; }
    }

    /// <summary>
    /// Same shape as ForceTechnicalInfoRequest; only the type name differs, and that alone chooses
    /// between the two calls.
    /// </summary>
    public class SetTechnicalInfoRequest : ServerRequest
    {
        public Guid MediaId { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }
    }

    public class ForceTechnicalInfoRequest : ServerRequest
    {
        public Guid MediaId { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }
    }

    public class GetTrueMediaInfoRequest : ServerRequest
    {
        public Guid MediaId { get; set; }
    }

    public class GetAnimatedBackgroundInfoRequest : ServerRequest
    {
        public Guid ButtonId { get; set; }
    }

    /// <summary>
    /// Takes a string id, the same type as AnimatedBackgroundId in GetAnimatedBackgroundInfoResult
    /// and in Button, together with the button's Guid.
    /// </summary>
    public class GetAnimatedBackgroundRequest : ServerRequest
    {
        public string AnimatedBackgroundId { get; set; }

        public Guid ButtonId { get; set; }
    }

    public class GetFolderRequest : ServerRequest
    {
        /// <summary>
        /// Null, with a null Device, asks for the top-level list.
        /// </summary>
        public string Path { get; set; }

        public string User { get; set; }

        public string Device { get; set; }

        public string Workgroup { get; set; }

        public string CryptedPassword { get; set; }
    }

    public class GetFilesRequest : ServerRequest
    {
        public string Path { get; set; }

        public string[] Extensions { get; set; }
    }

    public class GetSharedFoldersRequest : ServerRequest
    {
        public string Host { get; set; }

        public string User { get; set; }

        public string CryptedPassword { get; set; }

        public string Workgroup { get; set; }
    }

    /// <summary>
    /// Takes a FolderInfo, not the Folder that ShareFolderRequest uses, plus its own user and
    /// password values.
    /// </summary>
    public class TestCredentialRequest : ServerRequest
    {
        public FolderInfo Folder { get; set; }

        public string User { get; set; }

        public string CryptedPassword { get; set; }
    }
}
