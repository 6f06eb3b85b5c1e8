/*
 * Prepares the first menu during authentication. It resets the task controller, the loading bar
 * and the picture download manager, and copies the connection values into their display fields. It
 * then loads theme settings, falling back up to three times, and bakes the sprite buffer. DoWork
 * waits for InitFirstMenu, which waits for LoadThemeSettings, so the error is cleared only once a
 * theme choice is final. The missing-picture download is started but not awaited.
 * LoadThemeSettings reads and writes the shared RenvetecBusiness configuration and settings, and
 * saves the configuration once at the end.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Business.Auth.Steps
{
	public class InitFirstMenuAuthStep: IAuthStep
	{

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            // Waiting here keeps the step from reporting no error before the theme settings are
            // loaded and the sprite buffer is baked.
            yield return AuthSequence.Instance.StartCoroutine(InitFirstMenu());
            context.CurrentConnectError = ConnectErrorEnum.None;
        }

	    public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.LoadingThemeSettings");
        }

		#region Private Methods

		private IEnumerator InitFirstMenu()
        {
            ClientTasksController.ResetTaskController();
            RootController.Instance.ResetLoadingBar();

            // The server and the collection of this session, as the menu bar, the statistics and
            // the share name them.
            var configuration = RenvetecBusiness.Instance.Configuration;
            configuration.ServerName = configuration.Ip;
            configuration.LastCollectionUsedAlias = configuration.LastCollectionUsed;

            Pictures.RenvetecPictureDownloadManager.Instance.ResetManager();

            // The sprite buffer bake below runs only after this coroutine ends, so every theme
            // fallback has already been tried by then.
            yield return AuthSequence.Instance.StartCoroutine(LoadThemeSettings());

            RenvetecController.Instance.BakeCleverSpriteBuffer();

            // load missing pictures for search if needed
            AuthSequence.Instance.StartCoroutine(RenvetecController.Instance.GetPictureNotInCacheYetCoroutine());
        }

        /// <summary>
        /// Chooses theme settings in up to four loads, each storing its result in ThemeSettings
        /// through the callback. It tries the configured variation first; if that belongs to
        /// another theme, the same suffix under the current theme; if still none, the default
        /// variation; if still none, the theme is forced to "Default" with its default variation.
        /// Each fallback writes the variation it tried back to the configuration.
        /// </summary>
        private IEnumerator LoadThemeSettings()
        {
            yield return AuthSequence.Instance.StartCoroutine(RenvetecBusiness.Instance.LoadThemeSettingsResources(RenvetecBusiness.Instance.Configuration.ThemeVariation, settings =>
            {
                RenvetecBusiness.Instance.ThemeSettings = settings;
            }));

            // Move to be sure that theme variation is for the current theme setting
            if (RenvetecBusiness.Instance.ThemeSettings != null
                && RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName != RenvetecBusiness.Instance.Settings.Theme)
            {
                UnityEngine.Debug.LogError("The current variation isn't the one for the current theme");
                // The variation is expected to be "theme_suffix", for example "Dark_Blue". With
                // theme "Light" this builds "Light_Blue". A variation that has no underscore makes
                // variationParts[1] throw.
                var variationParts = RenvetecBusiness.Instance.Configuration.ThemeVariation.Split('_');
                var variationForCurrentTheme = string.Format("{0}_{1}", RenvetecBusiness.Instance.Settings.Theme, variationParts[1]);

                UnityEngine.Debug.LogError(string.Format("Load {0} for {1} theme, instead.", variationForCurrentTheme, RenvetecBusiness.Instance.Settings.Theme));

                yield return AuthSequence.Instance.StartCoroutine(RenvetecBusiness.Instance.LoadThemeSettingsResources(variationForCurrentTheme, settings =>
                {
                    RenvetecBusiness.Instance.ThemeSettings = settings;
                }));

                // Stored even if this load returned null; in that case the next block overwrites
                // it with the default variation.
                RenvetecBusiness.Instance.Configuration.ThemeVariation = variationForCurrentTheme;
            }

            // Reached when the configured variation gave no settings, or when the corrected
            // variation was not found either.
            if (RenvetecBusiness.Instance.ThemeSettings == null)
            {
                UnityEngine.Debug.LogError("The current variation isn't found");
                var variationForCurrentTheme = RenvetecBusiness.Instance.GetDefaultThemeVariation();

                UnityEngine.Debug.LogError(string.Format("Load {0} for {1} theme, instead.", variationForCurrentTheme, RenvetecBusiness.Instance.Settings.Theme));

                yield return AuthSequence.Instance.StartCoroutine(RenvetecBusiness.Instance.LoadThemeSettingsResources(variationForCurrentTheme, settings =>
                {
                    RenvetecBusiness.Instance.ThemeSettings = settings;
                }));

                RenvetecBusiness.Instance.Configuration.ThemeVariation = variationForCurrentTheme;
            }

            // Default theme fallback
            if (RenvetecBusiness.Instance.ThemeSettings == null)
            {
                UnityEngine.Debug.LogError("Heavy fall back to default theme");
                // The settings theme is changed too, so code that reads Settings.Theme afterwards
                // sees "Default" rather than the theme that failed.
                RenvetecBusiness.Instance.Settings.Theme = "Default";
                yield return AuthSequence.Instance.StartCoroutine(RenvetecBusiness.Instance.LoadThemeSettingsResources(RenvetecBusiness.Instance.GetDefaultThemeVariation(), settings =>
                {
                    RenvetecBusiness.Instance.ThemeSettings = settings;
                }));
                RenvetecBusiness.Instance.Configuration.ThemeVariation = RenvetecBusiness.Instance.GetDefaultThemeVariation();
            }

            // One save after all fallbacks persists only the final variation and theme.
            RenvetecBusiness.Instance.SaveConfiguration();
            RootController.Instance.UnloadUnusedAssets();
        }

		#endregion
	}
}
