using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The context menu of an item: opens the whole menu bar for the item it
    /// is given (a button, a showcase item, a menu).
    /// </summary>
    public class ContextMenuComponent : MonoBehaviour
    {
        private object _buttonSource;
        private bool _started;

        public object ButtonSource
        {
            get { return _buttonSource; }
            set
            {
                _buttonSource = value;
                if (_started)
                {
                    Open();
                }
            }
        }

        private void Start()
        {
            _started = true;
            Open();
        }

        private void Open()
        {
            var menuBar = RootController.Instance.MenuBar;
            var holder = FindHolder(_buttonSource);
            if (menuBar == null || holder == null)
            {
                return;
            }

            menuBar.Toogle(holder, false);
        }

        /// <summary>
        /// The context of the item: the holder on it when it is a component, otherwise the holder
        /// whose source it is.
        /// </summary>
        private static MenuBarContextHolder FindHolder(object source)
        {
            if (source == null)
            {
                return null;
            }

            var component = source as Component;
            if (component != null)
            {
                var own = component.GetComponent<MenuBarContextHolder>();
                if (own != null)
                {
                    return own;
                }
            }

            var application = RootController.Instance.CurrentApplication;
            if (application == null)
            {
                return null;
            }

            // A shown holder first; then one in a hidden menu (the tile that opened a menu with none).
            System.Func<MenuBarContextHolder, bool> match = k => k.Source == source || (component != null && k.gameObject == component.gameObject);
            return application.GetComponentsInChildren<MenuBarContextHolder>().FirstOrDefault(match)
                ?? application.GetComponentsInChildren<MenuBarContextHolder>(true).FirstOrDefault(match);
        }
    }
}
