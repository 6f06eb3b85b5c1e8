using System;
using System.Collections;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Shares a folder of this player on the local network, so that the media server can read it.
    /// </summary>
    public class ShareFolderBusiness
    {
        private readonly Folder _folder;

        public ShareFolderBusiness(Folder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// onUncPath gets the network path of the share (\\host\share), or null when the folder
        /// could not be shared.
        /// </summary>
        public IEnumerator DoWorkShareFolder(Action<string> onUncPath)
        {
            string uncPath = null;
            if (_folder != null && !string.IsNullOrEmpty(_folder.Path))
            {
                yield return null;
                uncPath = new RenvetecPluginFirmwareBridge().ShareFolder(_folder.Path, _folder.VolumeLabel);
            }

            if (onUncPath != null)
                onUncPath(string.IsNullOrEmpty(uncPath) ? null : uncPath);
        }
    }
}
