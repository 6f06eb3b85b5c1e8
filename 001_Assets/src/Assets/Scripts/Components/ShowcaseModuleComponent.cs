using System;
using System.Collections.Generic;
using Assets.Scripts.Components.ScrollList;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// One module (row of tiles) of the showcase menu.
    /// </summary>
    public class ShowcaseModuleComponent : MonoBehaviour
    {
        /// <summary>
        /// The rectangle the tiles are sized from.
        /// </summary>
        public RectTransform ViewContent;

        /// <summary>
        /// The module's id on the server.
        /// </summary>
        public Guid Id;

        /// <summary>
        /// The featured module at the top of the showcase.
        /// </summary>
        public bool IsShowcase;

        /// <summary>
        /// The module of the media to watch next.
        /// </summary>
        public bool IsNextModule;

        /// <summary>
        /// A module that comes with the application and cannot be disabled.
        /// </summary>
        public bool IsLegacy;

        [SerializeField] private ScrollListShowcaseModule _selector;

        /// <summary>
        /// The module's list of tiles; SetTarget scrolls it to a tile.
        /// </summary>
        public ScrollListShowcaseModule Selector
        {
            get
            {
                if (_selector == null)
                    _selector = GetComponentInChildren<ScrollListShowcaseModule>();
                return _selector;
            }
        }

        public void Show(IList<ShowcaseModuleElement> elements)
        {
            Selector.SetModels(elements);
        }
    }
}
