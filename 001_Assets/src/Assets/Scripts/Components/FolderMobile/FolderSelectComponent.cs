using UnityEngine;

namespace Assets.Scripts.Components.FolderMobile
{
    /// <summary>
    /// The folder selection view. Its two root entries are the shared drives of the players on the
    /// local network and the player's own drives; their names are the ones shown for them.
    /// </summary>
    public class FolderSelectComponent : MonoBehaviour
    {
        public static readonly string ZappitiShareDrives = "Renvetec Share Drives";
        public static readonly string LocalDrives = "Local Drives";
    }
}
