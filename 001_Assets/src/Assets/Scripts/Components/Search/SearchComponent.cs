using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Standalone;
using Assets.Scripts.Controllers;

namespace Assets.Scripts.Components.Search
{
    public class SearchComponent : MonoBehaviour
    {
        /// <summary>
        /// Search input field
        /// </summary>
        public InputField SearchInput;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Generic search
            if (IsUserTypingOnSearchField() && Input.GetKeyDown(KeyCode.Return) && !string.IsNullOrEmpty(SearchInput.text))
            {
                // Enter starts a search only while the field is selected and not empty.
                StandaloneTopBarComponent.Instance.OnSearch();
            }
        }

        /// <summary>
        /// Current search value
        /// </summary>
        public string value
        {
            get
            {
                if (SearchInput != null)
                    return SearchInput.text;

                return "";
            }
        }
        
        /// <summary>
        /// Returns true if the user is currently typing the search field
        /// </summary>
        /// <returns></returns>
        public bool IsUserTypingOnSearchField()
        {
            // Compares against the navigation controller's selection rather than the field's own
            // focus state. SearchInput must be assigned, because it is read here without a null
            // check.
            return NavigationController.Instance.CurrentSelected == SearchInput.gameObject;
        }
    }
}
