/*
 * Kind of menu entry, sent as MenuRequest.Type.
 */
namespace Renvetec.Api.Common
{
    public enum MenuType
    {
        Menu,
        Category,
        Item,
        Top,
    }
}
