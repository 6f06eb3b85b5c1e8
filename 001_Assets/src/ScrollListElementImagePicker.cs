/*
 * Binds one row of an image-picker scroll list to its model. The first Set builds a pool of tile
 * objects sized to the list's SubElementsCount. Each Set then shows the first model.List.Length
 * tiles and hides the rest. Each shown tile gets the item's id, optional sprite, icon name and
 * translated name, plus links to its left and right neighbours.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollListElementImagePicker : AbstractScrollListElementComponent<ImagePickerElementBundle, ImagePickerComponent>
{
	public GameObject ScrollListImagePickerSubElementPrefab;
	/// <summary>
	/// Index of the row bound last; -1 means nothing is bound yet, so the first Set always binds.
	/// </summary>
	int _lastIndex = -1;


    public override void Focused()
    {
    }

	List<GameObject> _childs;
    int _index;

	public override void Set(ImagePickerElementBundle model, int index, ScrollListComponent<ImagePickerElementBundle, ImagePickerComponent> parent)
    {
        ScrollListParent = parent;
        _index = index;
        // A row set again to the index it already shows returns here without reading the model.
        if (index == _lastIndex)
            return;

        ScrollListParent = parent;

        Index = index;
        SetPosition(Index);

		CheckChildsIntegrity(model.List.Length, parent.DataContext.SubElementsCount);
		for (int i=0;i< model.List.Length;i++)
		{
			_childs[i].GetComponent<ImagePickerSubElementComponent>().Id = model.List[i].Id;
            // An item without a texture leaves the tile's current image in place.
            if (model.List[i].Texture != null)
            {
				Sprite loadedSprite = Sprite.Create(model.List[i].Texture, new Rect(0.0f, 0.0f, model.List[i].Texture.width, model.List[i].Texture.height), new Vector2(0.5f, 0.5f));
				_childs[i].GetComponent<ImagePickerSubElementComponent>().SetImage(loadedSprite);
			}

			_childs[i].GetComponent<ImagePickerSubElementComponent>().IconName = model.List[i].IconName;
			_childs[i].GetComponent<ImagePickerSubElementComponent>().Name = model.List[i].Name;

			_childs[i].GetComponent<ImagePickerSubElementComponent>().NameTarget.text = model.List[i].Name.TranslateText();

			_childs[i].GetComponent<ImagePickerSubElementComponent>().Refresh();

            // The links of an earlier binding are cleared first, so a reused child leads only to
            // its current neighbours.
            _childs[i].GetComponent<Assets.Scripts.UI.DynamicNavigation>().OnLeft.Clear();
            _childs[i].GetComponent<Assets.Scripts.UI.DynamicNavigation>().OnRight.Clear();
            // The first tile has no left link and the last has no right link; with three items,
            // tile 1 links left to 0 and right to 2.
            if (i > 0)
                _childs[i].GetComponent<Assets.Scripts.UI.DynamicNavigation>().OnLeft.Add(_childs[i - 1].GetComponent<UnityEngine.UI.Selectable>());

            if (i < model.List.Length - 1)
                _childs[i].GetComponent<Assets.Scripts.UI.DynamicNavigation>().OnRight.Add(_childs[i + 1].GetComponent<UnityEngine.UI.Selectable>());

        }

        _lastIndex = Index;
    }

    /// <summary>
    /// max is read only when the pool is first built; later calls only toggle tiles, e.g. max 6 and
    /// amount 4 leave tiles 0 to 3 active and 4 to 5 hidden.
    /// </summary>
    void CheckChildsIntegrity(int amount, int max)
    {
        if (_childs == null)
        {
			_childs = new List<GameObject>();
			for (int i = 0; i < max; i++)
            {
				GameObject child = Assets.Scripts.Helpers.GUIHelper.Instanciate(ScrollListImagePickerSubElementPrefab, gameObject);
				_childs.Add(child);
            }
        }
        for (int i = 0; i < _childs.Count; i++)
        {
			_childs[i].SetActive(i < amount);
        }
    }

    public override void Unfocused()
    {
    }
}
