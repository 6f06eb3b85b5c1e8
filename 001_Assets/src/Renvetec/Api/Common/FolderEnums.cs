/*
 * Enumerations for folders and browsing; of these, Folder uses FolderType.
 */
namespace Renvetec.Api.Common
{
    public enum FolderType
    {
        NETWORK,
    }

    public enum FolderShareType
    {
        LocalStorage,
        SmbShare,
        FromGtk,
        FromUnityClient,
    }

    public enum FolderInfoType
    {
        HOST,
        Share,
        Folder,
        Drive,
        Device,
        PluginGetAllShare,
    }

    public enum BrowseStorageMethod
    {
        BROWSING,
        SenselessBrowsingMethod,
        RealPathMethod,
    }

    /// <summary>
    /// Declares no members, so 0 is its only default value.
    /// </summary>
    public enum FileType
    {
    }
}
