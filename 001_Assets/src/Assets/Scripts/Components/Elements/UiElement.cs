/*
 * Fields shared by all element types: identity, type, caption, icon, a visibility check that
 * defaults to true, and a click action.
 */
using System;

namespace Assets.Scripts.Components.Elements
{
    public class UiElement
    {
        public string ID { get; set; }
        public UiElementTypes Type { get; set; }

        public string Caption { get; set; }
        public string Icon { get; set; }

        public Func<bool> IsVisible = () => true;
        public Action OnClickAction;
    }
}
