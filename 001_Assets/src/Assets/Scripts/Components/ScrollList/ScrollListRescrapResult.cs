/*
 * Concrete scroll list of SearchEntity items for RescrapViewComponent, with no added members.
 */
using Renvetec.Api.Common;
using Assets.Scripts.Components.RescrapView;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListRescrapResult : ScrollListComponent<SearchEntity, RescrapViewComponent>
    {
    }
}
