using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
    /// <summary>
    /// The application's prefabs and views. Views ("ContextualViews/...") are loaded by path and
    /// created under a parent; the fixed prefabs are read once from "Prefabs/".
    /// </summary>
    public class Prefabs
    {
        private static readonly Prefabs _instance = new Prefabs();

        private GameObject _renvetecMediaCenterController;
        private GameObject _badDeviceController;
        private GameObject _animatedBackground;
        private GameObject _screenSaver;

        public static Prefabs Instance
        {
            get { return _instance; }
        }

        public GameObject RenvetecMediaCenterController
        {
            get { return Load(ref _renvetecMediaCenterController, "Prefabs/RenvetecMediaCenterController"); }
        }

        public GameObject BadDeviceController
        {
            get { return Load(ref _badDeviceController, "Prefabs/BadDeviceController"); }
        }

        public GameObject AnimatedBackground
        {
            get { return Load(ref _animatedBackground, "Prefabs/AnimatedBackground"); }
        }

        public GameObject ScreenSaver
        {
            get { return Load(ref _screenSaver, "Prefabs/ScreenSaver"); }
        }

        /// <summary>
        /// Loads the view, creates it under the parent and hands over its component of type T. A
        /// view that cannot be loaded, or has no such component, is reported as null.
        /// </summary>
        public IEnumerator InstanciateAssetBundleView<T>(string viewPath, GameObject parent, Action<T> onLoaded) where T : class
        {
            // The view is loaded like an asset bundle: it is ready on the next frame.
            yield return null;

            T result = null;
            var prefab = Resources.Load<GameObject>(viewPath);
            if (prefab == null)
            {
                UnityEngine.Debug.LogError("View not found: " + viewPath);
            }
            else
            {
                var view = Object.Instantiate(prefab, parent == null ? null : parent.transform);
                view.name = prefab.name;
                result = view.GetComponent<T>();
                // A view that opens takes the keyboard focus.
                var viewComponent = view.GetComponent<Components.NavigationHelpers.ViewComponent>();
                if (result != null && viewComponent != null)
                {
                    viewComponent.FocusIn();
                }
                if (result == null)
                {
                    UnityEngine.Debug.LogError("The view " + viewPath + " has no " + typeof(T).Name);
                    Object.Destroy(view);
                }
            }

            if (onLoaded != null)
            {
                onLoaded(result);
            }
        }

        private static GameObject Load(ref GameObject field, string path)
        {
            if (field == null)
            {
                field = Resources.Load<GameObject>(path);
            }

            return field;
        }
    }
}
