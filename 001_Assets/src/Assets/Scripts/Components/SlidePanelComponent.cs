using System.Collections.Generic;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A panel sliding in with a list of menu bar items: a switch for toggles, a field for inputs,
    /// a button for the others.
    /// </summary>
    public class SlidePanelComponent : MonoBehaviour
    {
        public GameObject ButtonItemPrefab;
        public GameObject ToggleItemPrefab;
        public GameObject InputItemPrefab;
        public Transform Content;

        private readonly List<GameObject> _items = new List<GameObject>();

        public ViewComponent ParentViewComponent
        {
            get { return GetComponent<ViewComponent>(); }
        }

        /// <summary>
        /// Replaces the panel's items; those not visible now are left out.
        /// </summary>
        public void Init(IEnumerable<MenuBarItem> items)
        {
            foreach (GameObject item in _items)
                Destroy(item);
            _items.Clear();

            foreach (MenuBarItem item in items)
            {
                if (item == null || (item.IsVisible != null && !item.IsVisible()))
                    continue;

                GameObject prefab;
                switch (item.ItemType)
                {
                    case MenuBarItemTypes.Toggle:
                        prefab = ToggleItemPrefab;
                        break;
                    case MenuBarItemTypes.Input:
                        prefab = InputItemPrefab;
                        break;
                    default:
                        prefab = ButtonItemPrefab;
                        break;
                }

                GameObject instance = Instantiate(prefab, Content != null ? Content : transform);
                SlideItemButtonComponent component = instance.GetComponent<SlideItemButtonComponent>();
                component.Context = item;
                component.Parent = this;
                // Toggles and inputs set themselves up in their Start.
                if (item.ItemType != MenuBarItemTypes.Toggle && item.ItemType != MenuBarItemTypes.Input)
                    component.Init();

                _items.Add(instance);
            }
        }
    }
}
