/*
 * Network folder description sent inside ShareFolderRequest: its path and type, plus the host,
 * domain, volume, storage and user values used to reach it.
 */
namespace Renvetec.Api.Common
{
    public class Folder
    {
        public string Path { get; set; }

        public FolderType Type { get; set; }

        public string Host { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }

        public string UserCryptedPassword { get; set; }

        public string VolumeLabel { get; set; }

        public string StorageId { get; set; }
    }
}
