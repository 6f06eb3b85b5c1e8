using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.Stage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// A menu of buttons read from the server. Subclasses lay the buttons out.
    /// </summary>
    public abstract class MenuComponent : AbstractMenuComponent
    {
        /// <summary>
        /// Shown instead of the buttons when the menu has none.
        /// </summary>
        public GameObject IsEmpty;

        [SerializeField]
        private bool _isNextMenu;

        protected MenuSettings _menuSettings;

        /// <summary>
        /// True while the menu is fading out, so a late fade-in does not make it active again.
        /// </summary>
        protected bool _isUnloading;

        public bool IsReady { get; set; }

        /// <summary>
        /// The kind of menu asked for when it is read again from the server.
        /// </summary>
        public Renvetec.Api.Common.MenuType MenuType { get; set; }

        public int MenuIndex
        {
            get { return RenvetecController.Instance.GetMenuIndex(gameObject); }
        }

        /// <summary>
        /// Movie and episode lists can be filtered and sorted; other menus cannot.
        /// </summary>
        public override bool CanFilter
        {
            get { return IsMediaList(); }
        }

        public override bool CanOrder
        {
            get { return IsMediaList(); }
        }

        public override bool IsNextMenu()
        {
            return _isNextMenu;
        }

        private bool IsMediaList()
        {
            return Menu != null && (Menu.Code == MenuCode.Movie || Menu.Code == MenuCode.TVEpisode);
        }

        protected abstract IEnumerator InitMenu();

        public abstract IEnumerator ReInstanciateButtons();

        public abstract void SetActive(bool value);

        public abstract void RefreshButton(Renvetec.Api.Common.Button button);

        public abstract StageComponent[] GetMenuStages();

        /// <summary>
        /// Opens the menu bar with only the contextual panels of the given tile.
        /// </summary>
        public virtual void OnContextualSelect(ActorButtonComponent actorButtonComponent)
        {
            if (actorButtonComponent == null || RootController.Instance.MenuBar == null)
                return;

            MenuBarContextHolder holder = actorButtonComponent.GetComponent<MenuBarContextHolder>();
            if (holder != null)
            {
                RootController.Instance.MenuBar.Toogle(holder, true);
            }
        }

        /// <summary>
        /// Reads the menu again from the server, then rebuilds it. A failed read keeps the menu
        /// as it is.
        /// </summary>
        public virtual IEnumerator UpdateMenu()
        {
            if (Menu == null)
                yield break;

            MenuResult menuResult = null;
            yield return StartCoroutine(RenvetecClient.GetMenu(Menu.Id, MenuType, RenvetecBusiness.Instance.IsParentalControlActive, result => { menuResult = result; }));

            if (menuResult == null || menuResult.Menu == null)
                yield break;

            Menu = menuResult.Menu;
            AskToReloadMenu();
        }

        protected void AskToReloadMenu()
        {
            Reload();
        }

        /// <summary>
        /// The menu is ready to be seen: it shows at once and counts as faded in.
        /// </summary>
        protected void OnFadeIn()
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }

            OnFadeInCompleted();
        }

        /// <summary>
        /// The theme's background name for the current variation: "Background" with variation
        /// "Dark_Blue" gives "Background_Blue".
        /// </summary>
        protected string GetBackgroundVariation(string background)
        {
            if (string.IsNullOrEmpty(background))
                return background;

            string variation = RenvetecBusiness.Instance.Configuration.ThemeVariation;
            if (string.IsNullOrEmpty(variation))
                return background;

            int separator = variation.IndexOf('_');
            if (separator < 0 || separator == variation.Length - 1)
                return background;

            return background + "_" + variation.Substring(separator + 1);
        }
    }
}
