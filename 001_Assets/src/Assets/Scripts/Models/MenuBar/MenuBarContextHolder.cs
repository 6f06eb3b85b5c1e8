using Assets.Scripts.Business.CrossBarEnums;
using UnityEngine;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// Put on a tile, menu or view so the menu bar knows which context to open and on what.
    /// </summary>
    public class MenuBarContextHolder : MonoBehaviour
    {
        public MenuBarContextsEnum ContextType { get; set; }

        public object Source { get; set; }
    }
}
