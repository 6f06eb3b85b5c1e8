using UnityEngine;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// Something a LayoutGridHandler sizes or places. Handler must be set before
    /// RegisterToHandler; an element given none joins the handler above it when it starts.
    /// </summary>
    public abstract class LayoutGridBaseElement : MonoBehaviour
    {
        public LayoutGridHandler Handler { get; set; }

        private void Start()
        {
            if (Handler == null)
                Handler = GetComponentInParent<LayoutGridHandler>();

            RegisterToHandler();
        }

        public void RegisterToHandler()
        {
            if (Handler != null)
                Handler.Register(this);
        }

        /// <summary>
        /// Lays the element out for a grid of the given size.
        /// </summary>
        public abstract void Apply(Vector2 gridSize);
    }
}
