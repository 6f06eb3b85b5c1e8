namespace Renvetec.Api.Common
{
    /// <summary>
    /// One entry of a browsed folder list: a host, share, drive, device or folder.
    /// </summary>
    public class FolderInfo
    {
        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Name shown instead of Name when set (e.g. a LAN player's name).
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Volume label of a drive, when it has one.
        /// </summary>
        public string Label { get; set; }

        public string Workgroup { get; set; }

        public FolderInfoType FolderInfoType { get; set; }

        public BrowseStorageMethod BrowseStorageMethod { get; set; }

        public static FolderInfo Create(string name, string path, FolderInfoType folderInfoType, BrowseStorageMethod browseStorageMethod)
        {
            return Create(name, path, folderInfoType, browseStorageMethod, null);
        }

        public static FolderInfo Create(string name, string path, FolderInfoType folderInfoType, BrowseStorageMethod browseStorageMethod, string label)
        {
            return new FolderInfo()
            {
                Name = name,
                Path = path,
                FolderInfoType = folderInfoType,
                BrowseStorageMethod = browseStorageMethod,
                Label = label
            };
        }

        /// <summary>
        /// The text shown for this entry: the display name, else the label, else the name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName))
                return DisplayName;
            if (!string.IsNullOrEmpty(Label))
                return Label;
            return Name;
        }
    }
}
