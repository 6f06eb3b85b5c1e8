/*
 * Popup for naming a custom category, with a name field and an image preview. WaitForClose yields
 * each frame until the object is destroyed, and cancelling destroys it, which ends that wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.CustomCategories
{
	public class CreateCategoryComponent : MonoBehaviour
	{
		public InputField CategoryNameField;
		public Image CategoryImagePreview;

		private bool _isDisposed = false;

		private void Start()
		{
			_isDisposed = false;
		}
		private void OnDestroy()
		{
			_isDisposed = true;
		}

		public IEnumerator WaitForClose()
		{
			while (!_isDisposed)
			{
				yield return null;
			}
		}

		public void OpenCategoryImagePicker()
		{
		}

		public void CancelCustomCategoryCreation()
		{
			Destroy(gameObject);
		}

		public void CreateThisNewCategory()
		{
		}

	}
}
