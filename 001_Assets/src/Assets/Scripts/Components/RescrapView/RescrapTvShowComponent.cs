using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Components.ScrollList;
using UnityEngine;

namespace Assets.Scripts.Components.RescrapView
{
    /// <summary>
    /// Identification of a TV show: the list of its episodes.
    /// </summary>
    public class RescrapTvShowComponent : MonoBehaviour
    {
        [SerializeField] private ScrollListRescrapTvShow _list;

        public void Show(IList<RescrapEpisodeEntity> episodes)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListRescrapTvShow>();
            _list.SetModels(episodes);
        }
    }
}
