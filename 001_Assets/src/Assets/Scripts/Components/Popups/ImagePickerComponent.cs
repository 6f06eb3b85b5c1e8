/*
 * Picture picker that splits a flat list of pictures into rows of SubElementsCount and gives them
 * to a scroll list. After filling the list, it moves navigation focus to the first picture found.
 * Picking a picture raises OnPicked with that picture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// Popup choosing a picture among many, shown in rows of SubElementsCount.
    /// </summary>
    public class ImagePickerComponent : MonoBehaviour
    {
        public int SubElementsCount = 5;

        [SerializeField] private ScrollListImagePicker _list;

        /// <summary>
        /// Called with the chosen picture.
        /// </summary>
        public event Action<ImagePickerSubElementComponent> OnPicked;

        public void Show(IList<ImagePickerElement> elements)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListImagePicker>();

            // A count of zero or less would never advance the loop, so at least one per row.
            int perRow = Math.Max(1, SubElementsCount);
            var rows = new List<ImagePickerElementBundle>();
            for (int i = 0; i < elements.Count; i += perRow)
            {
                // 12 pictures at 5 per row give rows of 5, 5 and 2.
                rows.Add(new ImagePickerElementBundle { List = elements.Skip(i).Take(perRow).ToArray() });
            }

            _list.SetModels(rows);

            // The view starts on the first picture.
            ImagePickerSubElementComponent first = _list.GetComponentInChildren<ImagePickerSubElementComponent>();
            ViewComponent view = GetComponent<ViewComponent>();
            // Focus moves only when a picture, a view and the navigation controller are all
            // present.
            if (first != null && view != null && NavigationController.Instance != null)
                NavigationController.Instance.SetCurentlyActive(view, first.gameObject);
        }

        public void Pick(ImagePickerSubElementComponent element)
        {
            // With no subscriber the pick is ignored.
            if (OnPicked != null)
                OnPicked(element);
        }
    }
}
