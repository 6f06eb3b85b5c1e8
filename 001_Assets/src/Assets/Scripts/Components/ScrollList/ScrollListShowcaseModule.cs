/*
 * Concrete scroll list of ShowcaseModuleElement items for ShowcaseModuleComponent, with no added
 * members.
 */
namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListShowcaseModule : ScrollListComponent<ShowcaseModuleElement, ShowcaseModuleComponent>
    {
    }
}
