using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Placed next to the root controller: says which application to open.
    /// </summary>
    public class ApplicationContext : MonoBehaviour
    {
        public RenvetecApplication Target = RenvetecApplication.RenvetecMediaCenter;

        private bool _isStarted;

        private void Start()
        {
            _isStarted = true;
        }

        /// <summary>
        /// Ends once this context has started.
        /// </summary>
        public IEnumerator IsStarted()
        {
            while (!_isStarted)
            {
                yield return null;
            }
        }
    }
}
