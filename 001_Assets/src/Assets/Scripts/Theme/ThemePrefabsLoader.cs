/*
 * Maps a menu code and variant name to a button, border or shadow prefab name, using a JSON
 * catalogue read from Resources. Each getter reloads and deserializes the catalogue on every call,
 * then searches for the menu code and then for the variant. If the menu code is not listed, it
 * falls back to the "Any" menu's "Any" variant. If the menu is listed but the variant is not, it
 * falls back to that menu's own "Any" variant. The result is null when the chosen fallback entry
 * does not exist.
 */
using JsonFx.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Theme
{
    class ThemePrefabsLoader
    {

        public static string GetButtonPrefab(MenuCode menuCode, string variant)
        {
            // If the catalogue asset is missing, the cast yields null and .text throws; that
            // exception reaches the caller.
            var applicationUIPrefabs = JsonReader.Deserialize<ApplicationUIPrefabs>((Resources.Load("Prefabs/ApplicationUIPrefabs") as TextAsset).text);
            // SingleOrDefault throws when the catalogue lists the same menu code twice.
            var applicationUIPrefab = applicationUIPrefabs.ButtonPrefabs.Where(k => k.MenuCode == menuCode.ToString()).SingleOrDefault();
            if (applicationUIPrefab == null)
            {
                // Example: a menu code with no entry resolves to the prefab under menu "Any",
                // variant "Any".
                return Fallback(applicationUIPrefabs.ButtonPrefabs);
            }
            var menuVariant = applicationUIPrefab.MenuVariants.Where(k => k.VariantName == variant).SingleOrDefault();
            if (menuVariant == null)
            {
                // Example: menu Home has no variant "Dark", so the prefab under Home's "Any"
                // variant is returned.
                return Fallback(applicationUIPrefabs.ButtonPrefabs, menuCode.ToString());
            }

            return menuVariant.PrefabName;
        }

        /// <summary>
        /// Same lookup and fallbacks as the button getter, over the border list.
        /// </summary>
        public static string GetBorderPrefab(MenuCode menuCode, string variant)
        {
            var applicationUIPrefabs = JsonReader.Deserialize<ApplicationUIPrefabs>((Resources.Load("Prefabs/ApplicationUIPrefabs") as TextAsset).text);
            var applicationUIPrefab = applicationUIPrefabs.BorderPrefabs.Where(k => k.MenuCode == menuCode.ToString()).SingleOrDefault();
            if (applicationUIPrefab == null)
            {
                return Fallback(applicationUIPrefabs.BorderPrefabs);
            }
            var menuVariant = applicationUIPrefab.MenuVariants.Where(k => k.VariantName == variant).SingleOrDefault();
            if (menuVariant == null)
            {
                return Fallback(applicationUIPrefabs.BorderPrefabs, menuCode.ToString());
            }

            return menuVariant.PrefabName;
        }

        /// <summary>
        /// Same lookup and fallbacks as the button getter, over the shadow list.
        /// </summary>
        public static string GetShadowPrefab(MenuCode menuCode, string variant)
        {
            var applicationUIPrefabs = JsonReader.Deserialize<ApplicationUIPrefabs>((Resources.Load("Prefabs/ApplicationUIPrefabs") as TextAsset).text);
            var applicationUIPrefab = applicationUIPrefabs.ShadowPrefabs.Where(k => k.MenuCode == menuCode.ToString()).SingleOrDefault();
            if (applicationUIPrefab == null)
            {
                return Fallback(applicationUIPrefabs.ShadowPrefabs);
            }
            var menuVariant = applicationUIPrefab.MenuVariants.Where(k => k.VariantName == variant).SingleOrDefault();
            if (menuVariant == null)
            {
                return Fallback(applicationUIPrefabs.ShadowPrefabs, menuCode.ToString());
            }

            return menuVariant.PrefabName;
        }

        /// <summary>
        /// An empty or whitespace menuCode selects the "Any" menu entry. In either case only the
        /// "Any" variant is returned, or null if that entry or variant is missing.
        /// </summary>
        private static string Fallback(List<ApplicationUIPrefab> applicationUIPrefabs, string menuCode = "")
        {
            var result = applicationUIPrefabs.Where(k => k.MenuCode == (string.IsNullOrWhiteSpace(menuCode) ? "Any" : menuCode)).SingleOrDefault();
            if (result == null) return null;

            return result.MenuVariants.Where(k => k.VariantName == "Any").SingleOrDefault()?.PrefabName;
        }
    }
}
