using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Destroys every child of the object (at the end of the frame).
    /// </summary>
    public static void ClearChilds(this GameObject gameObject)
    {
        foreach (Transform child in gameObject.transform)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
