using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Search
{
    public class ResultTabComponent : MonoBehaviour
    {
        /// <summary>
        /// Text element for the tab header.
        /// </summary>
        public Text HeaderValue;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
