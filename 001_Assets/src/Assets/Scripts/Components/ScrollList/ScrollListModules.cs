/*
 * Concrete scroll list of ModulesElement items for ModulesComponent, with no added members.
 */
namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListModules : ScrollListComponent<ModulesElement, ModulesComponent>
    {
    }
}
