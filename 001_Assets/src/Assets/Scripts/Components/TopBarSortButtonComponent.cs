using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    public class TopBarSortButtonComponent : MonoBehaviour
    {
        public Text ValueText;

        /// <summary>
        /// Points the sort popup at this label so the selected sort value is shown here;
        /// RenvetecController.Instance must already exist when Start runs.
        /// </summary>
        private void Start()
        {
            RenvetecController.Instance.SortComponent.Popup.SelectedValueTarget = ValueText;
        }
    }
}
