using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Assets.Scripts.Components.FolderMobile
{
    /// <summary>
    /// The folder selection view. Its two root entries are the shared drives of the players on the
    /// local network and the player's own drives; their names are the ones shown for them.
    /// Return browses into an entry, Escape goes back up; the chosen folder joins the library
    /// folders (Settings.Folders), saved.
    /// </summary>
    public class FolderSelectComponent : MonoBehaviour
    {
        public static readonly string ZappitiShareDrives = "Renvetec Share Drives";
        public static readonly string LocalDrives = "Local Drives";

        private const string PopupsPath = "ContextualViews/FolderMobile/";
        private const string PasswordKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public Text PathText;
        public GameObject Content;
        public GameObject FolderPrefab;
        public Button ChooseButton;
        public Button AddDeviceButton;

        private readonly List<FolderInfo> _path = new List<FolderInfo>();
        private AbstractBrowsingHelper _browsingHelper;
        private ViewComponent _view;
        private bool _busy;

        private void Awake()
        {
            _view = GetComponent<ViewComponent>();
            // Escape goes back up one level; at the top it closes the view.
            _view.DestroyOnCancel = false;
            _view.OnCancel.AddListener(Back);
        }

        private void Start()
        {
            _browsingHelper = AbstractBrowsingHelper.Create(gameObject);
            _browsingHelper.ResetCredentials();
            _browsingHelper.StartScanIpAdress();
            // A missing or old firmware cannot browse: the user is told at once.
            RootController.Instance.CheckFirmwareVersion();
            BrowsingErrorMessage.DisplayAllErrorMessages();
            StartCoroutine(Refresh());
        }

        private void Back()
        {
            if (_busy)
                return;
            if (_path.Count == 0)
            {
                Close();
                return;
            }
            var left = _path.Last();
            _path.RemoveAt(_path.Count - 1);
            // A share is mounted again when it is browsed again.
            if (left.FolderInfoType == FolderInfoType.Share || left.FolderInfoType == FolderInfoType.HOST)
                _browsingHelper.ContextualPath = null;
            StartCoroutine(Refresh());
        }

        private void Close()
        {
            _view.FocusOut();
            Destroy(gameObject);
        }

        private IEnumerator Browse(FolderInfo folder)
        {
            if (_busy)
                yield break;
            // A server asks for a login when none of the known ones lists its shares.
            if (folder.FolderInfoType == FolderInfoType.Device)
            {
                var valid = false;
                _busy = true;
                yield return StartCoroutine(_browsingHelper.TestCredentials(folder, r => valid = r));
                string error = null;
                var typed = !valid;
                while (!valid)
                {
                    PopupFolderAdvancedSmbNfsComponent login = null;
                    yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<PopupFolderAdvancedSmbNfsComponent>(PopupsPath + "PopupFolderAdvancedSmbNfs", gameObject, p => login = p));
                    if (login == null)
                        break;
                    var confirmed = false;
                    login.OnConfirm = new UnityEvent();
                    login.OnConfirm.AddListener(() => confirmed = true);
                    login.Path = folder.Path;
                    login.title.text = folder.ToString();
                    login.InitTextField(_browsingHelper.User, _browsingHelper.CryptedPassword);
                    login.ErrorText.text = error ?? "";
                    login.ErrorText.gameObject.SetActive(error != null);
                    // The known user puts the focus on OK.
                    login.GetComponent<ViewComponent>().FocusIn();
                    while (login != null)
                        yield return null;
                    if (!confirmed)
                        break;
                    yield return StartCoroutine(_browsingHelper.TestCredential(folder, login.UserResult, CryptoHelper.Encrypt(login.PasswordResult, PasswordKey), r => valid = r));
                    error = LocalizationComponent.TranslateText("PopupFolderAdvanced.ErrorLogin");
                }
                _busy = false;
                if (!valid)
                {
                    Focus(null);
                    yield break;
                }
                // A typed login is kept for the server.
                if (typed)
                    _browsingHelper.SaveCredentials(folder.Name);
            }
            _path.Add(folder);
            yield return StartCoroutine(Refresh());
        }

        private IEnumerator Refresh()
        {
            _busy = true;
            foreach (Transform row in Content.transform)
                Destroy(row.gameObject);
            PathText.text = _path.Count == 0 ? "" : _path.Last().Path;

            FoldersResult result = null;
            var last = _path.LastOrDefault();
            if (last == null)
                yield return StartCoroutine(_browsingHelper.GetLocalDevices(r => result = r));
            else
                yield return StartCoroutine(_browsingHelper.GetFolders(_path, r => result = r));
            var folders = result == null || result.Folders == null ? new List<FolderInfo>() : result.Folders.ToList();

            // The shared drives: the players sharing a folder, then the servers found on the network
            // and the devices added by their address.
            if (last != null && last.FolderInfoType == FolderInfoType.PluginGetAllShare)
            {
                yield return StartCoroutine(_browsingHelper.GetDevices(r => result = r));
                if (result != null && result.Folders != null)
                    folders.AddRange(result.Folders);
                var credentials = RenvetecBusiness.Instance.Configuration.Credentials ?? new Dictionary<string, Credential>();
                folders.AddRange(credentials.Where(k => k.Value.IsHostNameManual && folders.All(f => f.Name != k.Key))
                    .Select(k => FolderInfo.Create(k.Key, @"\\" + k.Key, FolderInfoType.Device, BrowseStorageMethod.SenselessBrowsingMethod)).ToList());
            }

            GameObject first = null;
            foreach (var folder in folders)
            {
                var row = GUIHelper.Instanciate(FolderPrefab, Content);
                row.GetComponentInChildren<Text>().text = folder.ToString();
                var target = folder;
                row.GetComponent<Button>().onClick.AddListener(() => StartCoroutine(Browse(target)));
                first = first ?? row;
            }

            // A folder is chosen from a share or a drive, or from below one.
            ChooseButton.gameObject.SetActive(_path.Any(k => k.FolderInfoType == FolderInfoType.Share || k.FolderInfoType == FolderInfoType.Drive || k.FolderInfoType == FolderInfoType.HOST));
            AddDeviceButton.gameObject.SetActive(last != null && last.FolderInfoType == FolderInfoType.PluginGetAllShare);
            _busy = false;
            Focus(first);
        }

        private void Focus(GameObject element)
        {
            element = element ?? (ChooseButton.isActiveAndEnabled ? ChooseButton.gameObject : AddDeviceButton.isActiveAndEnabled ? AddDeviceButton.gameObject : null);
            if (element == null)
                element = Content.transform.childCount > 0 ? Content.transform.GetChild(0).gameObject : null;
            _view.SelectedElement = element;
            if (NavigationController.Instance != null)
                NavigationController.Instance.SetCurentlyActive(_view, element);
        }

        /// <summary>
        /// Adds a device by its address: it is listed with the servers from then on.
        /// </summary>
        public void AddDevice()
        {
            StartCoroutine(Popup<PopupFolderAdvancedAddDeviceComponent>("PopupFolderAdvancedAddDevice", (p, confirm) => p.OnConfirm = confirm, confirmed => StartCoroutine(Refresh())));
        }

        /// <summary>
        /// A network folder is added as it is. A folder of the player is added as it is for internal
        /// use, or shared first on the network (the server then reads it through the share).
        /// </summary>
        public void Choose()
        {
            var folder = _browsingHelper.GetFolderFromCurrentPath(_path);
            if (folder == null || _busy)
                return;
            if (_path.All(k => k.FolderInfoType != FolderInfoType.Folder))
            {
                AddFolder(folder);
                return;
            }

            PopupFolderInternalOrNetwork choice = null;
            StartCoroutine(Popup<PopupFolderInternalOrNetwork>("PopupFolderInternalOrNetwork", (p, confirm) =>
            {
                choice = p;
                p.OnConfirm = confirm;
            }, confirmed =>
            {
                if (!confirmed)
                    return;
                if (choice.FolderShareType == FolderShareType.LocalStorage)
                {
                    AddFolder(folder);
                    return;
                }
                StartCoroutine(Popup<PopupFolderAdvancedOSXAllowShare>("PopupFolderAdvancedOSXAllowShare", (p, confirm) =>
                {
                    p.Folder = folder;
                    p.OnConfirm = confirm;
                }, allowed =>
                {
                    if (!allowed)
                        return;
                    PopupFolderAdvancedPAllowShare share = null;
                    StartCoroutine(Popup<PopupFolderAdvancedPAllowShare>("PopupFolderAdvancedPAllowShare", (p, confirm) =>
                    {
                        share = p;
                        p.OnConfirm = confirm;
                        p.Folder = folder;
                        p.FolderShareType = choice.FolderShareType;
                    }, shared =>
                    {
                        if (shared)
                            AddFolder(new Folder { Path = share.ShareResult.UncPath, Host = share.ShareResult.Host, Type = FolderType.NETWORK, VolumeLabel = folder.VolumeLabel });
                    }));
                }));
            }));
        }

        private void AddFolder(Folder folder)
        {
            var settings = RenvetecBusiness.Instance.Settings;
            settings.Folders = (settings.Folders ?? new Folder[0]).Concat(new[] { folder }).ToArray();
            RenvetecBusiness.Instance.SaveConfiguration();
            Close();
        }

        /// <summary>
        /// Opens a popup over the view and waits for it to close; onClosed learns whether it was
        /// confirmed. The focus then comes back here.
        /// </summary>
        private IEnumerator Popup<T>(string view, System.Action<T, UnityEvent> onOpened, System.Action<bool> onClosed) where T : MonoBehaviour
        {
            if (_busy)
                yield break;
            _busy = true;
            T popup = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<T>(PopupsPath + view, gameObject, p => popup = p));
            var confirmed = false;
            if (popup != null)
            {
                var confirmEvent = new UnityEvent();
                confirmEvent.AddListener(() => confirmed = true);
                onOpened(popup, confirmEvent);
                while (popup != null)
                    yield return null;
            }
            _busy = false;
            Focus(null);
            onClosed(confirmed);
        }
    }
}
