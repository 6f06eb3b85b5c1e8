/*
 * Turns a button element into a dropdown: clicking opens a popup filled with the element's values,
 * and each choice goes back to the element's value-changed action. It relies on the base Init,
 * which gives the button a fresh click event, so this Init only adds the popup-opening listener on
 * top of it. The popup's handlers are cleared before a new one is attached, so calling Init again
 * leaves one handler of each kind.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class DropdownElementComponent : ButtonElementComponent 
    {
        private DropdownUiElement _dropdownUiElement;
        public global::Assets.Scripts.UI.Popup popup ;
        public Text Label ;
        public GameObject Gap ;

        void Start()
        {
            Init();
        }

        void Update()
        {

        }

        public override void Init()
        {
            base.Init();

            // Any element that is not a dropdown stops here, after base.Init has already set the
            // caption and click action.
            _dropdownUiElement = UiElement as DropdownUiElement;
            if (_dropdownUiElement == null)
            {
                return;
            }

            // The gap and label stay in their scene state unless the element asks for a label
            // before the button; the label shows the translated popup title, trimmed.
            if (_dropdownUiElement.IsLabelBeforeButtonEnabled)
            {
                Gap.gameObject.SetActive(true);
                Label.gameObject.SetActive(true);
                Label.text = LocalizationComponent.TranslateText(_dropdownUiElement.PopupTitle).Trim() ;
            }

            popup.ClearSelectedValueChangedEvent () ;
            Button.onClick.AddListener(() => { popup.Show(); });

            popup.Fill(_dropdownUiElement.DropdownValuesDictionary, _dropdownUiElement.PopupTitle);

            // The default key is set after filling, so it can match one of the values just added,
            // and before the element's handler is attached.
            popup.SetSelectedKey( _dropdownUiElement.DefaultSelectedKey );

            popup.SelectedValueChanged += ( ( string s ) => { _dropdownUiElement.OnValueChangedAction(s); } ) ;
        }
    }
}
