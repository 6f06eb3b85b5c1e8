using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.ScrollList;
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

            int perRow = Math.Max(1, SubElementsCount);
            var rows = new List<ImagePickerElementBundle>();
            for (int i = 0; i < elements.Count; i += perRow)
            {
                rows.Add(new ImagePickerElementBundle { List = elements.Skip(i).Take(perRow).ToArray() });
            }

            _list.SetModels(rows);
        }

        public void Pick(ImagePickerSubElementComponent element)
        {
            if (OnPicked != null)
                OnPicked(element);
        }
    }
}
