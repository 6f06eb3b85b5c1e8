using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Components.NavigationHelpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Controllers.ToolTips
{
    /// <summary>
    /// Shows help pages one after the other; any key goes to the next page. The view is destroyed
    /// after the last page.
    /// </summary>
    public class WizardComponent : MonoBehaviour
    {
        public Text Title;
        public Text Content;

        private bool _ended;
        private bool _next;

        /// <summary>
        /// Page texts are the translations of "Wizard.&lt;page&gt;Title" and "Wizard.&lt;page&gt;".
        /// </summary>
        public IEnumerator Show(WizardEnum[] pages)
        {
            var view = GetComponent<ViewComponent>();
            if (view != null)
            {
                view.ForbidScreenSaver = true;
                view.DestroyOnCancel = false;
                view.OnCancel.AddListener(ForceEnd);
                view.FocusIn();
            }

            foreach (var page in pages)
            {
                if (_ended)
                {
                    break;
                }

                Title.text = LocalizationComponent.TranslateText("Wizard." + page + "Title");
                Content.text = LocalizationComponent.TranslateText("Wizard." + page);

                // The key that opened the page does not turn it.
                yield return null;
                _next = false;
                while (!_next && !_ended)
                {
                    yield return null;
                }
            }

            ForceEnd();
        }

        /// <summary>
        /// Ends the help at once and removes the view.
        /// </summary>
        public void ForceEnd()
        {
            if (_ended)
            {
                return;
            }

            _ended = true;

            var view = GetComponent<ViewComponent>();
            if (view != null)
            {
                view.FocusOut();
            }

            Destroy(gameObject);
        }

        private void Update()
        {
            if (!_ended && Input.anyKeyDown && !Input.GetKeyDown(KeyCode.Escape))
            {
                _next = true;
            }
        }
    }
}
