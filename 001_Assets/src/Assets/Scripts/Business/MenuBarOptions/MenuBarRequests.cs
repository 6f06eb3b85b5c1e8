using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    // Requests of the menu bar actions to the media server. The function called is the type name
    // without "Request".

    public abstract class MenuBarActionRequest
    {
        public Guid ApiKey { get; set; }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        /// <summary>
        /// The item acted on.
        /// </summary>
        public Guid Id { get; set; }
    }

    public class DeleteMediaRequest : MenuBarActionRequest
    {
    }

    public class DeleteGroupRequest : MenuBarActionRequest
    {
    }

    public class DeleteFromGroupRequest : MenuBarActionRequest
    {
    }

    public class GroupItemRequest : MenuBarActionRequest
    {
        public string GroupName { get; set; }
    }

    public class RenameGroupRequest : MenuBarActionRequest
    {
        public string Name { get; set; }
    }

    public class SetThisAsGroupPictureRequest : MenuBarActionRequest
    {
    }

    public class SetPictureFromSagaRequest : MenuBarActionRequest
    {
    }

    public class DeletePersonalSoundtrackRequest : MenuBarActionRequest
    {
        public string PersonalSoundtrackId { get; set; }
    }

    public class DisableModuleRequest : MenuBarActionRequest
    {
    }

    public class DeleteFromNextModuleRequest : MenuBarActionRequest
    {
    }

    public class SelectShowcasedModuleRequest : MenuBarActionRequest
    {
    }

    /// <summary>
    /// The values edited on a media; those left null stay as they are.
    /// </summary>
    public class EditMediaRequest : MenuBarActionRequest
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        public int? Duration { get; set; }

        public int? Rating100 { get; set; }

        /// <summary>
        /// Air date in ticks.
        /// </summary>
        public long? Aired { get; set; }

        public Renvetec.Api.Common.AdditionalItemType? AdditionalItem { get; set; }
    }

    /// <summary>
    /// The media is identified again.
    /// </summary>
    public class RescrapRequest : MenuBarActionRequest
    {
    }

    /// <summary>
    /// The pictures the server holds for the item (GetPicturesResult).
    /// </summary>
    public class GetPicturesRequest : MenuBarActionRequest
    {
    }

    public class GetPicturesResult : Renvetec.Api.Common.Results.ErrorCodeResult
    {
        public string[] Pictures { get; set; }
    }

    public class SetPictureRequest : MenuBarActionRequest
    {
        public string Picture { get; set; }
    }

    /// <summary>
    /// The subtitles of the media file with that OpenSubtitles hash.
    /// </summary>
    public class DownloadSubtitlesRequest : MenuBarActionRequest
    {
        public string Hash { get; set; }
    }

    /// <summary>
    /// The item's categories, by name.
    /// </summary>
    public class EditCategoryLinksRequest : MenuBarActionRequest
    {
        public string[] Categories { get; set; }
    }

    public class EditCategoryRequest : MenuBarActionRequest
    {
        public string Name { get; set; }
    }
}
