/*
 * Menu request kinds, mapped by name to Renvetec.Api.Common.MenuType in ApiHelper.
 */
namespace Assets.Scripts.API
{
    public enum MenuType
    {
        Menu,
        Category,
        Item
    }
}
