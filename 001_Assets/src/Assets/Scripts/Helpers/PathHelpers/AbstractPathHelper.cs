using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Business;
using Renvetec.Api.Common;

namespace Assets.Scripts.Helpers.PathHelpers
{
    /// <summary>
    /// Turns the paths stored in the database (UNC "\\server\share\dir\file", "smb://" URLs,
    /// local paths or web URLs) into paths the player can open, mounting network shares.
    /// </summary>
    public abstract class AbstractPathHelper
    {
        public abstract IEnumerator Mount(Folder folder, Action<MountErrorCode> onResult);

        /// <summary>
        /// Mounts the share of the folder and gives its local mount point, or null on failure.
        /// </summary>
        public abstract IEnumerator MountAndGetContextualPath(Folder folder, Action<string> onResult);

        protected abstract void UMount(string mountPoint);

        /// <summary>
        /// The path as the user knows it: network paths in UNC form ("smb://nas/films/a.mkv"
        /// shows as "\\nas\films\a.mkv"), anything else unchanged.
        /// </summary>
        public static string GetUiPath(string databasePath)
        {
            string host, share, rest;
            if (!TrySplitNetworkPath(databasePath, out host, out share, out rest))
            {
                return databasePath;
            }
            var uiPath = @"\\" + host + @"\" + share;
            return string.IsNullOrEmpty(rest) ? uiPath : uiPath + @"\" + rest.Replace('/', '\\');
        }

        /// <summary>
        /// Gives a MountResult whose MountedPath the player can open. A network share mounted here
        /// is released when the result is disposed, unless keepMounted is set (playback, where
        /// the player goes on reading the share).
        /// </summary>
        public IEnumerator GetContextualMediaPathCoroutine(string databasePath, bool keepMounted, Action<MountResult> onResult)
        {
            var result = new MountResult { MountErrorCode = MountErrorCode.Failed };

            string host, share, rest;
            if (string.IsNullOrEmpty(databasePath))
            {
                // Nothing to resolve.
            }
            else if (!TrySplitNetworkPath(databasePath, out host, out share, out rest))
            {
                result.MountErrorCode = MountErrorCode.Mounted;
                result.MountedPath = databasePath;
            }
            else
            {
                var folder = GetFolderFromDatabasePath(databasePath);
                var alreadyMounted = MountedShares.ContainsKey(ShareKey(host, share));
                string mountPoint = null;
                yield return MountAndGetContextualPath(folder, k => mountPoint = k);

                if (!string.IsNullOrEmpty(mountPoint))
                {
                    result.MountErrorCode = MountErrorCode.Mounted;
                    result.MountedPath = string.IsNullOrEmpty(rest) ? mountPoint : mountPoint.TrimEnd('/') + "/" + rest.Replace('\\', '/');
                    if (!keepMounted && !alreadyMounted)
                    {
                        var key = ShareKey(host, share);
                        result.OnDispose = () =>
                        {
                            MountedShares.Remove(key);
                            UMount(mountPoint);
                        };
                    }
                }
            }

            if (onResult != null)
            {
                onResult(result);
            }
        }

        /// <summary>
        /// The share of a database path with the credentials stored for it (for the share
        /// first, then for its server).
        /// </summary>
        public Folder GetFolderFromDatabasePath(string databasePath)
        {
            string host, share, rest;
            if (!TrySplitNetworkPath(databasePath, out host, out share, out rest))
            {
                return new Folder { Path = databasePath, Type = FolderType.NETWORK };
            }

            var sharePath = @"\\" + host + @"\" + share;
            var configuration = RenvetecBusiness.Instance.Configuration;
            var credential = configuration.GetCredential(sharePath) ?? configuration.GetCredential(host);

            return new Folder
            {
                Path = sharePath,
                Type = FolderType.NETWORK,
                Host = host,
                UserName = credential != null ? credential.User : null,
                UserCryptedPassword = credential != null ? credential.CryptedPassword : null
            };
        }

        /// <summary>
        /// Mount points already obtained, by "\\server\share" (upper case).
        /// </summary>
        protected static readonly Dictionary<string, string> MountedShares = new Dictionary<string, string>();

        protected static string ShareKey(string host, string share)
        {
            return (@"\\" + host + @"\" + share).ToUpperInvariant();
        }

        /// <summary>
        /// Splits "\\server\share\rest" or "smb://server/share/rest"; false for anything else.
        /// </summary>
        protected static bool TrySplitNetworkPath(string path, out string host, out string share, out string rest)
        {
            host = share = rest = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string body;
            if (path.StartsWith(@"\\"))
            {
                body = path.Substring(2);
            }
            else if (path.StartsWith("smb://", StringComparison.OrdinalIgnoreCase))
            {
                body = path.Substring(6);
                var at = body.IndexOf('@');
                var firstSlash = body.IndexOf('/');
                if (at >= 0 && (firstSlash < 0 || at < firstSlash))
                {
                    body = body.Substring(at + 1);
                }
            }
            else
            {
                return false;
            }

            var parts = body.Split(new[] { '\\', '/' }, 3, StringSplitOptions.None);
            if (parts.Length < 2 || string.IsNullOrEmpty(parts[0]) || string.IsNullOrEmpty(parts[1]))
            {
                return false;
            }

            host = parts[0];
            share = parts[1];
            rest = parts.Length > 2 ? parts[2].Trim('\\', '/') : string.Empty;
            return true;
        }
    }
}
