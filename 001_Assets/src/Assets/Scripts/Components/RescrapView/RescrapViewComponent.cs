using System.Collections.Generic;
using Assets.Scripts.Components.ScrollList;
using Renvetec.Api.Common;
using UnityEngine;

namespace Assets.Scripts.Components.RescrapView
{
    /// <summary>
    /// Identification of a media: the list of search results to choose from.
    /// </summary>
    public class RescrapViewComponent : MonoBehaviour
    {
        [SerializeField] private ScrollListRescrapResult _list;

        public void Show(IList<SearchEntity> results)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListRescrapResult>();
            _list.SetModels(results);
        }
    }
}
