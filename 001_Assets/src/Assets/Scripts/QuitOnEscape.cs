/*
 * Quits the application on every frame in which Escape is held down; Application.Quit has no
 * effect in the Unity editor.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class QuitOnEscape : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
