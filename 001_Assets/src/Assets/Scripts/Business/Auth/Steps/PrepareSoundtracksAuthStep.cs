/*
 * When online, deletes the soundtrack files that the database check marked for removal. It then
 * starts setting the soundtrack volume without waiting for it, and clears the connection error.
 */
using System;
using System.Collections;
using System.IO;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class PrepareSoundtracksAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            if (!context.Configuration.IsOffline)
            {
                // A null list means nothing is deleted; offline sessions skip deletion entirely.
                if (context.CheckDatabaseResult.ListSoundtrackToDelete != null)
                {
                    foreach (var s in context.CheckDatabaseResult.ListSoundtrackToDelete)
                    {
                        var soundtrackFile = Path.Combine(BusinessPath.SoundtrackPath, s);
                        // Names that resolve outside the soundtrack folder, such as "../x.ogg",
                        // are skipped. A rooted name is also skipped, because Path.Combine then
                        // returns the name itself.
                        if (!IsInsideFolder(BusinessPath.SoundtrackPath, soundtrackFile))
                        {
                            continue;
                        }
                        // A missing file does not throw here, but other delete errors, such as a
                        // locked file, propagate out of DoWork.
                        File.Delete(soundtrackFile);
                    }
                }
            }

            // Set volume
            AuthSequence.Instance.StartCoroutine(RenvetecController.Instance.SoundtrackHelper.SetVolumeSoundtrack());
            
            context.CurrentConnectError = ConnectErrorEnum.None;

            yield break;
        }

        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.PrepareSoundtracks");
        }

        /// <summary>
        /// Resolves both paths to full form and checks that the path begins with the folder plus a
        /// separator. The added separator keeps "/data/Sound" from matching
        /// "/data/Soundtracks/a.ogg". An empty folder stands for the current directory, and the
        /// ordinal comparison is case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        #endregion
    }
}
