using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.ScrollList
{
    /// <summary>
    /// A list of models shown as one element each, in a row or a column, inside Content. The
    /// DataContext is the component the list belongs to; elements read their settings from it.
    /// </summary>
    public abstract class ScrollListComponent<TModel, TContext> : MonoBehaviour where TContext : Component
    {
        public GameObject ElementPrefab;
        public RectTransform Content;
        public bool Horizontal;
        public float Spacing;

        [SerializeField] private TContext _dataContext;

        private readonly List<AbstractScrollListElementComponent<TModel, TContext>> _elements =
            new List<AbstractScrollListElementComponent<TModel, TContext>>();
        private AbstractScrollListElementComponent<TModel, TContext> _selectedItem;

        /// <summary>
        /// The owner of the list; the nearest one up the hierarchy when not set.
        /// </summary>
        public TContext DataContext
        {
            get
            {
                if (_dataContext == null)
                    _dataContext = GetComponentInParent<TContext>();
                return _dataContext;
            }
        }

        /// <summary>
        /// The focused element: the previous one is unfocused, then this one focused and
        /// scrolled into view.
        /// </summary>
        public AbstractScrollListElementComponent<TModel, TContext> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;

                if (_selectedItem != null)
                    _selectedItem.Unfocused();

                _selectedItem = value;

                if (_selectedItem != null)
                {
                    _selectedItem.Focused();
                    SetTarget(_selectedItem.Index);
                }
            }
        }

        /// <summary>
        /// Shows the models, reusing the elements already made and removing the extra ones.
        /// </summary>
        public void SetModels(IList<TModel> models)
        {
            int count = models != null ? models.Count : 0;
            Transform parent = Content != null ? Content : transform;

            while (_elements.Count < count)
            {
                GameObject instance = Instantiate(ElementPrefab, parent);
                _elements.Add(instance.GetComponent<AbstractScrollListElementComponent<TModel, TContext>>());
            }

            while (_elements.Count > count)
            {
                AbstractScrollListElementComponent<TModel, TContext> extra = _elements[_elements.Count - 1];
                _elements.RemoveAt(_elements.Count - 1);
                if (extra == _selectedItem)
                    _selectedItem = null;
                Destroy(extra.gameObject);
            }

            for (int i = 0; i < count; i++)
            {
                _elements[i].Set(models[i], i, this);
            }

            if (Content != null)
            {
                Content.sizeDelta = Horizontal
                    ? new Vector2(count * (ElementSize().x + Spacing), Content.sizeDelta.y)
                    : new Vector2(Content.sizeDelta.x, count * (ElementSize().y + Spacing));
            }
        }

        /// <summary>
        /// The element's place in Content: one step of its size plus spacing per index, rightward
        /// or downward.
        /// </summary>
        public Vector2 GetElementPosition(int index)
        {
            Vector2 size = ElementSize();
            return Horizontal
                ? new Vector2(index * (size.x + Spacing), 0f)
                : new Vector2(0f, -index * (size.y + Spacing));
        }

        /// <summary>
        /// Scrolls Content so the element at index sits in the middle of the list's view.
        /// </summary>
        public void SetTarget(int index)
        {
            if (Content == null)
                return;

            RectTransform view = GetComponent<RectTransform>();
            Vector2 viewSize = view != null ? view.rect.size : Vector2.zero;
            Vector2 size = ElementSize();
            Vector2 position = GetElementPosition(index);

            if (Horizontal)
            {
                float x = Mathf.Max(0f, position.x + size.x / 2f - viewSize.x / 2f);
                Content.anchoredPosition = new Vector2(-x, Content.anchoredPosition.y);
            }
            else
            {
                float y = Mathf.Max(0f, -position.y + size.y / 2f - viewSize.y / 2f);
                Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, y);
            }
        }

        private Vector2 ElementSize()
        {
            RectTransform rectTransform = ElementPrefab != null ? ElementPrefab.GetComponent<RectTransform>() : null;
            return rectTransform != null ? rectTransform.sizeDelta : Vector2.zero;
        }
    }
}
