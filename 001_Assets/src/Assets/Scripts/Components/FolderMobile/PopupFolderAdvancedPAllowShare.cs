/*
 * Popup that shares a folder and waits for the result. Start sizes the popup and runs one share
 * attempt to its end, then polls CheckShare every second. A successful ShareResult fires OnConfirm
 * and closes the popup. A failed one shows the failure panel and enables Retry. Retry runs the
 * share again, either through the client call for SMB shares or through ShareFolderBusiness for
 * other share types. Both routes end by setting ShareResult, which is the only state that
 * CheckShare reads.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.BrowsingHelpers;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Button = UnityEngine.UI.Button;

namespace Assets.Scripts.Components.FolderMobile
{
    class PopupFolderAdvancedPAllowShare : MonoBehaviour
    {
        public Text title;
        public RectTransform popupRectTransform;
        public UnityEngine.Events.UnityEvent OnConfirm;
        public GameObject LoadingPanel;
        public GameObject FailedPanel;
        public Button ButtonRetry;
        public string Mapped;
        public Folder Folder;
        
        private float _width;
        private float _height;

        /// <summary>
        /// Chooses the share route in Retry; it must be set before Start runs.
        /// </summary>
        public FolderShareType FolderShareType { get; set; }

        private AbstractBrowsingHelper BrowsingHelper;

        /// <summary>
        /// Filled by a share attempt and read by the once-a-second poll in CheckShare.
        /// </summary>
        public ShareFolderResult ShareResult { get; set; }

        IEnumerator Start()
        {
            _width = Screen.width < 500 ? Screen.width * 0.85f : 500;
            _height = Screen.height < 350 ? Screen.height * 0.85f : 350;

            popupRectTransform.sizeDelta = new Vector2(_width, _height);

            // Retry stays disabled while the first attempt is running.
            ButtonRetry.interactable = false;
            yield return StartCoroutine(Retry());
            // Polling starts only after the first attempt has finished; the first check runs one
            // second later and then once every second.
            InvokeRepeating( "CheckShare", 1f, 1f );
        }

        /// <summary>
        /// Recomputes the size every frame so the popup follows screen size changes, with the same
        /// 500 by 350 limits and 85% rule as Start.
        /// </summary>
        void Update()
        {
            _width = Screen.width < 500 ? Screen.width * 0.85f : 500;
            _height = Screen.height < 350 ? Screen.height * 0.85f : 350;

            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        public void CheckShare()
        {

            // With no result yet, the check does nothing.
            if ( ShareResult != null )
            {
                if ( ShareResult.ErrorCode == ErrorCode.Success )
                {
                    if(OnConfirm != null)
                    {
                        OnConfirm.Invoke();
                    }
                    
                    Destroy(gameObject);
                }
                else
                {
                    // Clearing the failed result stops the next poll from handling it again, and
                    // the failure UI stays until Retry is pressed.
                    ShareResult = null;
                    LoadingPanel.SetActive( false );
                    FailedPanel.SetActive( true ) ;
                    ButtonRetry.interactable = true ;
                }
            }
        }    

        public void OnValidatePress()
        {
            StartCoroutine(Retry());
        }

        /// <summary>
        /// Each attempt disables Retry and shows the loading panel again. The poll in CheckShare
        /// enables Retry again only after a failure.
        /// </summary>
        private IEnumerator Retry()
        {
            ButtonRetry.interactable = false ;

            LoadingPanel.SetActive( true );
            FailedPanel.SetActive( false ) ;

            if ( FolderShareType == FolderShareType.SmbShare )
            {
                yield return StartCoroutine(RenvetecClient.ShareFolder( Folder, (k) => 
                {  
                    ShareResult = k ;
                }));
            }
            else
            {
              yield return StartCoroutine( ShareFolderFromUnityClient() ) ;
            }
        }
       
        /// <summary>
        /// A null or empty UNC path from ShareFolderBusiness counts as a failure. Otherwise the
        /// result carries the path and the host taken from it.
        /// </summary>
        private IEnumerator ShareFolderFromUnityClient()
        {
            ShareFolderBusiness shareFolderBusiness = new ShareFolderBusiness(Folder);
            string uncPath = null;
            yield return StartCoroutine(shareFolderBusiness.DoWorkShareFolder( (res)=>
               {
                    uncPath = res;
               }));

            ShareResult = new ShareFolderResult()
            {
                ErrorCode = ( string.IsNullOrEmpty(uncPath)? ErrorCode.Failure : ErrorCode.Success ),
                UncPath = uncPath,
                Host = GetHost(uncPath)
            };
        }

        /// <summary>
        /// Returns the first non-empty part between slashes or backslashes; for example
        /// "\\\\server\\share" gives "server".
        /// </summary>
        string GetHost(string uncPath)
        {
            if(uncPath == null)
                return null;
            return uncPath.Split( new char[]{'\\','/'}, System.StringSplitOptions.RemoveEmptyEntries ).FirstOrDefault();
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
