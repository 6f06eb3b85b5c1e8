using UnityEngine;

namespace Assets.Scripts.Components.Service
{
    /// <summary>
    /// Added to the root object at start-up, next to the navigation and tooltip controllers.
    /// </summary>
    public class RenvetecService : MonoBehaviour
    {
    }
}
