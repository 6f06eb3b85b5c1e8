/*
 * Concrete scroll list of RescrapEpisodeEntity items for RescrapTvShowComponent, with no added
 * members.
 */
using Assets.Scripts.Business;
using global::Assets.Scripts.Components.RescrapView;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListRescrapTvShow : ScrollListComponent<RescrapEpisodeEntity, RescrapTvShowComponent>
    {
    }
}
