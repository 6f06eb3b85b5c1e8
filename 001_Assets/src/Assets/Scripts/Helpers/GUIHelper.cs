using Assets.Scripts.Business;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Creates interface objects under a parent and finds the prefabs they are made from.
    /// </summary>
    public static class GUIHelper
    {
        private const string PrefabsFolder = "Prefabs/";
        private const string ThemesFolder = "Themes/";

        /// <summary>
        /// A copy of the prefab, placed under the parent; null when there is no prefab.
        /// </summary>
        public static GameObject Instanciate(GameObject prefab, GameObject parent)
        {
            if (prefab == null)
            {
                return null;
            }

            var instance = Object.Instantiate(prefab, parent == null ? null : parent.transform);
            instance.name = prefab.name;
            return instance;
        }

        /// <summary>
        /// A copy of the prefab under the parent, and the component of type T on its root.
        /// </summary>
        public static T Instanciate<T>(GameObject prefab, GameObject parent)
        {
            var instance = Instanciate(prefab, parent);
            if (instance == null)
            {
                return default(T);
            }

            return instance.GetComponent<T>();
        }

        /// <summary>
        /// A new empty child of the parent, stretched over it.
        /// </summary>
        public static GameObject Instanciate(GameObject parent)
        {
            var child = new GameObject("GameObject");
            child.transform.SetParent(parent.transform, false);

            var rect = child.transform as RectTransform;
            if (rect != null)
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }

            return child;
        }

        public static GameObject GetPrefab(string name)
        {
            return Resources.Load<GameObject>(PrefabsFolder + name);
        }

        /// <summary>
        /// The prefab of that name in the current theme, or the shared one when the theme has none.
        /// </summary>
        public static GameObject GetThemedPrefab(string name)
        {
            var settings = RenvetecBusiness.Instance == null ? null : RenvetecBusiness.Instance.Settings;
            if (settings != null && !string.IsNullOrEmpty(settings.Theme))
            {
                var themed = Resources.Load<GameObject>(ThemesFolder + settings.Theme + "/" + name);
                if (themed != null)
                {
                    return themed;
                }
            }

            return GetPrefab(name);
        }
    }
}
