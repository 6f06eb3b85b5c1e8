/*
 * Passes showcase modules to a scroll list, finding the list among the children when none was
 * assigned.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.ScrollList;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The list of showcase modules.
    /// </summary>
    public class ModulesComponent : MonoBehaviour
    {
        [SerializeField] private ScrollListModules _list;

        public void Show(IList<ModulesElement> modules)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListModules>();
            // The scroll list replaces its content with the given models.
            _list.SetModels(modules);
        }
    }
}
