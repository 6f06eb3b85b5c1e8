/*
 * Represents one row of the cache screen. It holds the directory list the row stands for, shows
 * the size of those directories in readable units, and makes the deleted-item group visible only
 * while its button is selected.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class LineComponent : MonoBehaviour
{
    [SerializeField]
    private CustomButton _button;

    [SerializeField]
    private Text _valueText;

    [SerializeField]
    private CanvasGroup _deletedItemGroup;

    public string[] Directories { get; private set; }

    string[] _sizes = { "B", "KB", "MB", "GB", "TB" };

    private void Awake()
    {
        _deletedItemGroup.alpha = 0;

        _button.OnSelected += OnSelect;
        _button.OnDeselected += OnDeselect;
    }

    private void OnSelect()
    {
        _deletedItemGroup.alpha = 1;
    }

    private void OnDeselect()
    {
        _deletedItemGroup.alpha = 0;
    }

    public void Init(string[] directories)
    {
        this.Directories = directories;
    }

    public void UpdateSizeValue(double size)
    {
        _valueText.text = GetReadableSize(size);
    }

    /// <summary>
    /// Divides by 1024 for each unit step, up to TB, and prints at most two decimals. For example,
    /// 1536 gives "1.5 KB", 0 gives "0 B", and sizes past 1024 TB stay in TB.
    /// </summary>
    private string GetReadableSize(double size)
    {
        int order = 0;
        while (size >= 1024 && order < _sizes.Length - 1)
        {
            order++;
            size = size / 1024;
        }
        return string.Format("{0:0.##} {1}", size, _sizes[order]);
    }
}
