using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.NavigationHelpers;
using Renvetec.Api.Common;
using UnityEngine;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// A screen of the media center (a menu of buttons, a synopsis...): its background and
    /// overlay, its fades, and the buttons it shows in their current order.
    /// </summary>
    public abstract class AbstractMenuComponent : MonoBehaviour
    {
        private Renvetec.Api.Common.Menu _menu;

        /// <summary>
        /// The menu shown; setting it rebuilds CurrentOrdering.
        /// </summary>
        public Renvetec.Api.Common.Menu Menu
        {
            get { return _menu; }
            set
            {
                _menu = value;
                RefreshOrdering();
            }
        }

        /// <summary>
        /// The menu's buttons as shown: server order, less those the seen filters hide, in the
        /// chosen sort.
        /// </summary>
        public List<Button> CurrentOrdering { get; protected set; } = new List<Button>();

        public Sprite BackgroundTexture { get; set; }

        public ViewComponent View { get; set; }

        /// <summary>
        /// The picture over the background, set on the screen's prefab (a field, so it is filled).
        /// </summary>
        public Sprite OverlayImage;

        /// <summary>
        /// Shows only the seen buttons.
        /// </summary>
        public bool SeenFilter { get; set; }

        /// <summary>
        /// Shows only the buttons not seen yet.
        /// </summary>
        public bool UnseenFilter { get; set; }

        public virtual bool CanFilter
        {
            get { return false; }
        }

        public virtual bool CanOrder
        {
            get { return false; }
        }

        public virtual bool IsNextMenu()
        {
            return false;
        }

        /// <summary>
        /// Cancel on the screen (wired by its view): back to the screen under it.
        /// </summary>
        public void GoToPreviousMenu()
        {
            Assets.Scripts.Controllers.Applications.RenvetecController.Instance.GoToPreviousMenu();
        }

        public abstract void FadeIn();

        public abstract void FadeOut();

        public abstract void OnFadeInCompleted();

        public virtual void Reload()
        {
            RefreshOrdering();
        }

        /// <summary>
        /// Previous, given and next button ids in the current order; Guid.Empty where there is
        /// none. With loop, the ends wrap around.
        /// </summary>
        public Guid[] GetMedias(Guid id, bool loop)
        {
            var result = new Guid[] { Guid.Empty, id, Guid.Empty };
            int index = CurrentOrdering.FindIndex(b => b != null && b.Id == id);
            if (index < 0)
                return result;

            int count = CurrentOrdering.Count;
            if (index > 0)
                result[0] = CurrentOrdering[index - 1].Id;
            else if (loop && count > 1)
                result[0] = CurrentOrdering[count - 1].Id;

            if (index < count - 1)
                result[2] = CurrentOrdering[index + 1].Id;
            else if (loop && count > 1)
                result[2] = CurrentOrdering[0].Id;

            return result;
        }

        public Button GetButton(Guid id)
        {
            return CurrentOrdering.FirstOrDefault(b => b != null && b.Id == id);
        }

        protected void RefreshOrdering()
        {
            if (_menu == null || _menu.Buttons == null)
            {
                CurrentOrdering = new List<Button>();
                return;
            }

            IEnumerable<Button> buttons = _menu.Buttons.Where(b => b != null);
            // Both filters on, like both off, show everything.
            if (SeenFilter && !UnseenFilter)
                buttons = buttons.Where(b => b.SeenState == SeenState.Seen);
            else if (UnseenFilter && !SeenFilter)
                buttons = buttons.Where(b => b.SeenState != SeenState.Seen);

            // Then the sort chosen for this menu.
            var controller = Assets.Scripts.Controllers.Applications.RenvetecController.Instance;
            if (controller != null && controller.SortComponent != null)
                buttons = controller.SortComponent.Sort(_menu.Id.ToString(), buttons);

            CurrentOrdering = buttons.ToList();
        }
    }
}
