using UnityEngine;

namespace Assets.Scripts.Components.ScrollList
{
    /// <summary>
    /// One element of a ScrollListComponent, showing the model at its index. Elements are reused:
    /// Set may be called again with another model.
    /// </summary>
    public abstract class AbstractScrollListElementComponent<TModel, TContext> : MonoBehaviour where TContext : Component
    {
        public TModel Model { get; set; }

        public int Index { get; set; }

        public ScrollListComponent<TModel, TContext> ScrollListParent { get; set; }

        public abstract void Set(TModel model, int index, ScrollListComponent<TModel, TContext> parent);

        public abstract void Focused();

        public abstract void Unfocused();

        /// <summary>
        /// Places the element at its index in the list.
        /// </summary>
        public void SetPosition(int index)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null || ScrollListParent == null)
                return;

            rectTransform.anchoredPosition = ScrollListParent.GetElementPosition(index);
        }
    }
}
