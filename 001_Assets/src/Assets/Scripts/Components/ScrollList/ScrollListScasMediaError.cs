/*
 * Concrete scroll list of MediaScas items for ScasErrorLoaderComponent, with no added members.
 */
using Assets.Scripts.Components.ScasError;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListScasMediaError : ScrollListComponent<MediaScas, ScasErrorLoaderComponent>
    {
    }
}
