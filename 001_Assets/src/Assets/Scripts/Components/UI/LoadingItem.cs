using System;
using Assets.Scripts.Controllers;

namespace Assets.Scripts.Components.UI
{
    /// <summary>
    /// Marks a loading in progress for as long as it is not disposed: the loading bar shows it
    /// while any item is alive.
    /// </summary>
    public sealed class LoadingItem : IDisposable
    {
        private const string Owner = "LoadingItem";

        private static int _count;
        private bool _disposed;

        public LoadingItem()
        {
            _count++;
            Refresh();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _count--;
            Refresh();
        }

        private static void Refresh()
        {
            if (RootController.Instance == null)
            {
                return;
            }

            // The bar is held half full while something loads and released (filled) at the end.
            RootController.Instance.SetLoadingBarValue(_count > 0 ? 1 : 2, 2, Owner);
        }
    }
}
