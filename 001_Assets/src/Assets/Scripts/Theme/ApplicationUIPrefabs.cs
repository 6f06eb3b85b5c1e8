using System.Collections.Generic;

namespace Assets.Scripts.Theme
{
    /// <summary>
    /// The prefab names of the buttons, borders and shadows of the menus, as read from the
    /// resource "Prefabs/ApplicationUIPrefabs".
    /// </summary>
    public class ApplicationUIPrefabs
    {
        public List<ApplicationUIPrefab> ButtonPrefabs { get; set; }

        public List<ApplicationUIPrefab> BorderPrefabs { get; set; }

        public List<ApplicationUIPrefab> ShadowPrefabs { get; set; }
    }

    /// <summary>
    /// The prefabs of the menus of one code ("Any" for the others), by variant.
    /// </summary>
    public class ApplicationUIPrefab
    {
        public string MenuCode { get; set; }

        public List<MenuVariant> MenuVariants { get; set; }
    }

    public class MenuVariant
    {
        public string VariantName { get; set; }

        public string PrefabName { get; set; }
    }
}
