/*
 * Describes a dropdown: its popup title, key-to-value entries, the key selected first, a string
 * callback, and a label-placement flag.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Components.Elements
{
    public class DropdownUiElement : UiElement
    {
        public string PopupTitle { get; set; }
        public Dictionary<string, object> DropdownValuesDictionary;
        public string DefaultSelectedKey { get; set; }

        public Action<string> OnValueChangedAction;
        public bool IsLabelBeforeButtonEnabled = false;
    }
}
