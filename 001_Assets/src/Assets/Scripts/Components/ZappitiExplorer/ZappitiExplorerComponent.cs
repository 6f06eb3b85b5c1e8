using UnityEngine;

namespace Assets.Scripts.Components.ZappitiExplorer
{
    /// <summary>
    /// The file explorer view; its file operations (copy, move, delete) are run by a
    /// FileProcessHelper whose Parent it is.
    /// </summary>
    public class ZappitiExplorerComponent : MonoBehaviour
    {
    }
}
