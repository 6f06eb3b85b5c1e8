/*
 * Holds the Text of one changelog line. UpdaterViewComponent instantiates the entry prefab and
 * calls Prepare on each copy.
 */
namespace Assets.Scripts.Components.Update
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    ///     Represents a text entry for the changelog.
    /// </summary>
    public class ChangelogEntryTextComponent : MonoBehaviour
    {
        #region FIELDS

        [SerializeField]
        private Text _text;

        #endregion

        #region METHODS

        /// <summary>
        /// An empty string produces a blank spacer line.
        /// </summary>
        public void Prepare(string text)
        {
            this._text.text = text;
        }

        #endregion
    }
}
