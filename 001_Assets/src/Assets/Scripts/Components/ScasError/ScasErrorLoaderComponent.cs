/*
 * Passes the media to the child scroll list; when the serialized reference is unset, the first
 * list found among the children is used and kept.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.ScrollList;
using Renvetec.Api.Common;
using UnityEngine;

namespace Assets.Scripts.Components.ScasError
{
    /// <summary>
    /// The media that could not be identified.
    /// </summary>
    public class ScasErrorLoaderComponent : MonoBehaviour
    {
        [SerializeField] private ScrollListScasMediaError _list;

        public void Show(IList<MediaScas> medias)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListScasMediaError>();
            _list.SetModels(medias);
        }
    }
}
