/*
 * Concrete scroll list of ImagePickerElementBundle items for ImagePickerComponent, with no added
 * members.
 */
using Assets.Scripts.Components.Popups;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListImagePicker : ScrollListComponent<ImagePickerElementBundle, ImagePickerComponent>
    {
    }
}
