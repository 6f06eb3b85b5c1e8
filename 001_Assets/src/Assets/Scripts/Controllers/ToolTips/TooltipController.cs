using UnityEngine;

namespace Assets.Scripts.Controllers.ToolTips
{
    /// <summary>
    /// Added to the root object at start-up; the help sequences themselves are shown with
    /// WizardComponent and remembered through TooltipSequences.
    /// </summary>
    public class TooltipController : MonoBehaviour
    {
    }
}
