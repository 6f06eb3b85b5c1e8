using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Left and right neighbours set at run time: while this object is selected, the arrow
    /// selects the first active neighbour in its list.
    /// </summary>
    public class DynamicNavigation : MonoBehaviour
    {
        public List<Selectable> OnLeft = new List<Selectable>();
        public List<Selectable> OnRight = new List<Selectable>();

        private void Update()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.currentSelectedGameObject != gameObject)
            {
                return;
            }

            List<Selectable> targets = null;
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                targets = OnLeft;
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                targets = OnRight;
            }

            if (targets == null)
            {
                return;
            }

            var next = targets.FirstOrDefault(k => k != null && k.isActiveAndEnabled);
            if (next != null)
            {
                eventSystem.SetSelectedGameObject(next.gameObject);
            }
        }
    }
}
