/*
 * Reads one theme's JSON definition from the Unity Resources folder when constructed, then answers
 * layout queries from that parsed definition. Every getter depends on the constructor having
 * succeeded. A missing or unparsable theme fails construction with a single exception naming the
 * theme. Backgrounds are looked up by menu code with an "Any" entry as fallback. The synopsis
 * positions interpolate a "min_max" range by the bottom overscan and, like the selector
 * multipliers, swallow any failure and return a default value.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Framework;
using JsonFx.Json;
using System;
using System.Linq;
using UnityEngine;
using Renvetec.Api.Common;
using static Assets.Scripts.Business.RenvetecBusiness;

namespace Assets.Scripts.Theme
{
    /// <summary>
    /// Loader utilisé pour déterminer le thème courant
    /// </summary>
    public class ThemeDefinitionLoader
    {
        private ThemeDefinition _themeDefinition;

        public ThemeDefinitionLoader(string theme)
        {
            try
            {
                // Resources.Load returns null for a missing asset, so reading .text throws and the
                // catch below reports it with the theme name.
                TextAsset textAsset = Resources.Load<TextAsset>("Themes/" + theme);
                _themeDefinition = JsonReader.Deserialize<ThemeDefinition>(textAsset.text);
            }
            catch (Exception ex)
            {
                throw new Exception("Le thème demandé (" + theme + ") ne possède pas de fichier thème définition dans le dossier des ressources. (" + ex.Message + ")");
            }
        }

        public string GetBackgroundForMenuCode(MenuCode menuCode)
        {
            var background = string.Empty;
            // SingleOrDefault throws if two entries share a menu code, and nothing here catches
            // that.
            background = _themeDefinition.Backgrounds.Where(k => k.MenuCode == menuCode.ToString()).SingleOrDefault()?.Background;
            // A null or empty background for the menu falls back to the "Any" entry; the result is
            // null when that is absent too.
            if (string.IsNullOrEmpty(background))
            {
                return _themeDefinition.Backgrounds.Where(k => k.MenuCode == "Any").SingleOrDefault()?.Background;
            }

            return background;
        }

        public float GetMovieSynopsisVerticalPosition()
        {

            try
            {
                var overscanConfig = Instance.Configuration.OverscanConfig;
                // Without overscan settings there is no ratio to interpolate with, so the default
                // -5 applies.
                if (overscanConfig == null) return -5.0f;

                if (_themeDefinition.MovieSynopsis == null)
                {
                    return -5.0f;
                }

                // VerticalPosition is read as "start_end"; a value with no underscore makes index
                // 1 throw, which the catch turns into -5.
                var verticalPosition = _themeDefinition.MovieSynopsis.VerticalPosition.Split('_');


                // Bottom overscan is mapped over 0..150 and Lerp clamps it, so a value of 75 with
                // "-5_-3" gives -4.
                return Mathf.Lerp(ParseFloat.Compute(verticalPosition[0]), ParseFloat.Compute(verticalPosition[1]), overscanConfig.Bottom / 150);
            }
            catch (Exception ex)
            {
                Debug.LogError("Fallback to -5 => " + ex.Message);
                return -5.0f;
            }

        }

        /// <summary>
        /// Same steps as the movie synopsis, but reading the TV show synopsis range.
        /// </summary>
        public float GetTvShowSynopsisVerticalPosition()
        {
            try
            {
                var overscanConfig = Instance.Configuration.OverscanConfig;
                if (overscanConfig == null) return -5.0f;

                if (_themeDefinition.TvShowSynopsis == null)
                {
                    return -5.0f;
                }

                var verticalPosition = _themeDefinition.TvShowSynopsis.VerticalPosition.Split('_');


                return Mathf.Lerp(ParseFloat.Compute(verticalPosition[0]), ParseFloat.Compute(verticalPosition[1]), overscanConfig.Bottom / 150);
            }
            catch (Exception ex)
            {
                Debug.LogError("Fallback to -5 => " + ex.Message);
                return -5.0f;
            }
        }


        public float GetShowcaseSelectorPixelPerUnitMultiplier()
        {
            try
            {
                // A null ShowcaseMenu throws here and the catch returns the neutral multiplier 1.
                return this._themeDefinition.ShowcaseMenu.ShowcaseSelectorPixelPerUnitMultiplier;
            }
            catch
            {
                return 1.0f;
            }
        }

        public float GetModulesSelectorPixelPerUnitMultiplier()
        {
            try
            {
                return this._themeDefinition.ShowcaseMenu.ModulesSelectorPixelPerUnitMultiplier;
            }
            catch
            {
                return 1.0f;
            }
        }
    }
}
