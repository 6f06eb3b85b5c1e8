/*
 * An empty MonoBehaviour that adds no fields or behaviour to its GameObject.
 */
using UnityEngine;

namespace Assets.Scripts.Components.CustomCategories
{
	public class CategoryPlacerHolderComponent : MonoBehaviour
	{
	}
}
