/*
 * Base Unity component for browsing local and network storage. Subclasses supply device, share,
 * folder and file listing as coroutines. The shared code here discovers player devices on the
 * network, turns a browse path into a mountable Folder, and finds credentials that work. User and
 * CryptedPassword are the shared state: TestCredentials and
 * CheckIfCredentialAreValidForThisSharedFolder overwrite them with whichever credentials succeed,
 * GetFolderFromCurrentPath copies them into each Folder, and SaveCredentials persists them. The
 * credential checks start nested coroutines through StartCoroutine, so they need an active
 * instance attached to a GameObject.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Business.NetworkAnalyses;
using Assets.Scripts.Helpers.PathHelpers;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using FileType = Renvetec.Api.Common.FileType;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public abstract class AbstractBrowsingHelper : MonoBehaviour
    {
        public abstract IEnumerator GetLocalDevices(Action<FoldersResult> onGetDevicesCompleted);

        public abstract IEnumerator GetDevices(Action<FoldersResult> onGetDevicesCompleted);

        /// <summary>
        /// Broadcasts for players, waits a fixed three seconds, then reads the players discovered
        /// so far, so players answering after the wait are not listed. Only players whose shared
        /// folder the subclass reports as available are kept, each as a HOST entry with BROWSING as
        /// its browse method and the player's name as its display name.
        /// </summary>
        public IEnumerator GetZappitiShareDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            var networkAnalyse = new ZmcNetworkAnalyse();

            networkAnalyse.StartBroadcast();
            yield return new WaitForSeconds(3);

            var players = networkAnalyse.PlayerDiscovered;
            var foldersResult = new FoldersResult();
            var list = new List<FolderInfo>();

            foreach (var player in players)
            {
                if (IsPlayerSharedFolderAvailable(player.ZappitiPlayerModel))
                {

                    // The player's Ip value is turned into its textual address. The bare address
                    // is used as the path and a form prefixed with two backslashes is passed
                    // alongside it.
                    string host = new System.Net.IPAddress(player.Ip).ToString();
                    var path = host;
                    var folderInfo = FolderInfo.Create(path, @"\\" + host, FolderInfoType.HOST, BrowseStorageMethod.BROWSING);
                    folderInfo.DisplayName = player.Name;
                    list.Add(folderInfo);
                }
            }

            foldersResult.Folders = list.ToArray();
            // The callback may be null; the list is still built but not delivered.
            if (onGetDevicesCompleted != null) onGetDevicesCompleted(foldersResult);
        }

        public abstract IEnumerator GetFolders(List<FolderInfo> pathlist, Action<FoldersResult> onRefreshCompleted);

        public string User;
        public string CryptedPassword;

        public bool IsSet;
        public string ContextualPath;

        /// <summary>
        /// Always adds an AndroidPlayerBrowsingHelper to target, whatever the platform, and returns
        /// that component.
        /// </summary>
        public static AbstractBrowsingHelper Create(GameObject target)
        {
            return target.AddComponent<AndroidPlayerBrowsingHelper>();
        }

        public abstract bool IsPlayerSharedFolderAvailable(string playerName);
        public abstract IEnumerator GetFiles(List<FolderInfo> pathlist, string[] extensions, Action<FilesResult> onRefreshCompleted);

        protected abstract IEnumerator GetSmbShares(string path, string username, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult);
        public abstract IEnumerator TestCredential(FolderInfo path, string username, string cryptedPassword, Action<bool> onresult);

        public abstract string GetNetbiosName();
        public abstract string GetLabelIfAny(string path, ref bool reloadVolumeLabels);

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        public virtual void StartScanIpAdress()
        {

        }

        /// <summary>
        /// Builds a network Folder for the last entry in pathList, or returns null when pathList is
        /// empty. If the list holds a HOST entry, the first such entry supplies Host and the label.
        /// Otherwise Host stays null and the subclass's GetLabelIfAny supplies the label. Either
        /// way the current User and CryptedPassword are copied in.
        /// </summary>
        public Folder GetFolderFromCurrentPath(List<FolderInfo> pathList)
        {
            var folderInfo = pathList.LastOrDefault();

            if (folderInfo == null)
            {
                return null;
            }

            Debug.Log("GetFolderFromCurrentPath :");
            Debug.Log("Path : " + folderInfo.Path);
            Debug.Log("Name : " + folderInfo.Name);
            Debug.Log("FolderInfoType :" + folderInfo.FolderInfoType);
            Debug.Log("BrowseStorageMethod : " + folderInfo.BrowseStorageMethod);

            var host = pathList.FirstOrDefault(k => k.FolderInfoType == FolderInfoType.HOST);

            if (host != null)
            {
                return new Folder()
                           {
                               Path = folderInfo.Path,
                               Type = FolderType.NETWORK,
                               Host = host.Name,
                               Domain = null,
                               UserName = User,
                               UserCryptedPassword = CryptedPassword,
                               VolumeLabel = host.ToString()
                           };
            }

            // Passed by ref, so GetLabelIfAny may change it, but the value is not read afterwards.
            bool reloadVolumeLabels = true;
            return new Folder
                   {
                       Path = folderInfo.Path,
                       Type = FolderType.NETWORK,
                       Host = null,
                       Domain = null,
                       UserName = User,
                       UserCryptedPassword = CryptedPassword,
                       VolumeLabel = GetLabelIfAny(folderInfo.Path, ref reloadVolumeLabels)

                   };
        }

        /// <summary>
        /// Clears all four fields, so a later TestCredentials skips the current-user attempt
        /// because User is null.
        /// </summary>
        public void ResetCredentials()
        {
            User = null;
            CryptedPassword = null;
            ContextualPath = null;
            IsSet = false;
        }

        /// <summary>
        /// Stores the current User and CryptedPassword in the configuration under path and writes
        /// the configuration out at once.
        /// </summary>
        public void SaveCredentials(string path)
        {
            var credential = new Credential
                             {
                                 User = User,
                                 CryptedPassword = CryptedPassword
                             };

            RenvetecBusiness.Instance.Configuration.AddCredentials(path, credential);

            RenvetecBusiness.Instance.SaveConfiguration();
        }

        /// <summary>
        /// Tries credentials in a fixed order and stops at the first that TestCredential accepts.
        /// The order is: the current User (skipped when empty), the stored credential keyed by
        /// path.Name, guest with an empty password, a null user and password, then an empty user
        /// and password. The winning pair is copied into User and CryptedPassword before
        /// onResult(true). If every attempt fails, onResult(false) is called and the fields keep
        /// their earlier values. Without onResult nothing is tested.
        /// </summary>
        public IEnumerator TestCredentials(FolderInfo path, Action<bool> onResult)
        {
            if (onResult == null) yield break;

            var isValid = false;

            if (!string.IsNullOrEmpty(User))
            {
                yield return StartCoroutine(TestCredential(path, User, CryptedPassword, result => { isValid = result; }));
            }
            if (isValid)
            {
                onResult(isValid);
                yield break;
            }

            var credential = RenvetecBusiness.Instance.Configuration.GetCredential(path.Name);
            if (credential != null)
            {
                var storedUser = credential.User;
                var storedCryptedPassword = credential.CryptedPassword;

                yield return
                    StartCoroutine(TestCredential(path, storedUser, storedCryptedPassword, result =>
                    {
                        isValid = result;
                    }));

                if (isValid)
                {
                    User = storedUser;
                    CryptedPassword = storedCryptedPassword;
                    onResult(isValid);
                    yield break;
                }
            }


            yield return StartCoroutine(TestCredential(path, "guest", "", result => { isValid = result; }));

            if (isValid)
            {
                User = "guest";
                CryptedPassword = "";
                onResult(isValid);
                yield break;
            }

            yield return StartCoroutine(TestCredential(path, null, null, result => { isValid = result; }));

            if (isValid)
            {
                User = null;
                CryptedPassword = null;
                onResult(isValid);
                yield break;
            }

            yield return StartCoroutine(TestCredential(path, "", "", result => { isValid = result; }));

            if (isValid)
            {
                User = "";
                CryptedPassword = "";
                onResult(isValid);
                yield break;
            }
            onResult(false);
        }


        /// <summary>
        /// Collects candidate credentials, then mounts the current folder with each in turn until
        /// one mounts. The candidates are the current User, the stored credential keyed by the last
        /// entry's Path, the stored credential keyed by the last HOST entry's Name, and an empty
        /// user and password. When a mount succeeds and action is set, the working pair is adopted
        /// into User and CryptedPassword and action receives Mounted.
        /// </summary>
        public IEnumerator CheckIfCredentialAreValidForThisSharedFolder(List<FolderInfo> pathList, Action<MountErrorCode> action)
        {
            var listUserToTest = new List<UserCredential>();
            UserCredential userCredential = new UserCredential();

            if (!String.IsNullOrEmpty(User))
            {
                userCredential.User = User;
                userCredential.CryptedPassword = CryptedPassword;
                if (!listUserToTest.Contains(userCredential))
                    listUserToTest.Add(userCredential);
            }

            var folderInfo = pathList.LastOrDefault();
            if (folderInfo != null)
            {
                var credential = RenvetecBusiness.Instance.Configuration.GetCredential(folderInfo.Path);
                if (credential != null)
                {
                    userCredential.User = credential.User;
                    // An empty stored password is passed on as null: a stored "" gives
                    // CryptedPassword null, while a stored "abc" stays "abc".
                    userCredential.CryptedPassword = null;
                    if (!String.IsNullOrEmpty(credential.CryptedPassword))
                    {
                        userCredential.CryptedPassword = credential.CryptedPassword;
                    }

                    if (!listUserToTest.Contains(userCredential))
                        listUserToTest.Add(userCredential);
                }
            }

            var host = pathList.LastOrDefault(k => k.FolderInfoType == FolderInfoType.HOST);
            if (host != null)
            {
                var credential = RenvetecBusiness.Instance.Configuration.GetCredential(host.Name);
                if (credential != null)
                {
                    userCredential.User = credential.User;
                    userCredential.CryptedPassword = null;
                    if (!String.IsNullOrEmpty(credential.CryptedPassword))
                    {
                        userCredential.CryptedPassword = credential.CryptedPassword;
                    }

                    if (!listUserToTest.Contains(userCredential))
                        listUserToTest.Add(userCredential);
                }
            }

            // The empty user and password are queued as the last candidate.
            userCredential.User = "";
            userCredential.CryptedPassword = "";

            if (!listUserToTest.Contains(userCredential))
                listUserToTest.Add(userCredential);

            var folder = GetFolderFromCurrentPath(pathList);
            var pathHelper = PathHelperFactory.Create();
            var mountErrorCode = MountErrorCode.Failed;

            foreach (var userToTest in listUserToTest)
            {
                // Reset before each mount so a result from the previous candidate is not carried
                // over.
                mountErrorCode = MountErrorCode.Failed;

                folder.UserName = userToTest.User;
                folder.UserCryptedPassword = userToTest.CryptedPassword;

                yield return StartCoroutine(pathHelper.Mount(folder, mountErrorCodeResult =>
                {
                    mountErrorCode = mountErrorCodeResult;
                }));

                if (mountErrorCode == MountErrorCode.Mounted)
                {
                    if (action != null)
                    {
                        User = folder.UserName;
                        CryptedPassword = folder.UserCryptedPassword;
                        action(mountErrorCode);
                        yield break;
                    }

                }

            }

            // Reached when no candidate mounted or when action is null.
            mountErrorCode = MountErrorCode.Failed;
            if (action != null)
            {
                action(mountErrorCode);
            }

            yield break;
        }
    }

}
