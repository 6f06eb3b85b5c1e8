/*
 * Extra item tag on a Button; _Unknown, being 0, is the default.
 */
namespace Renvetec.Api.Common
{
    public enum AdditionalItemType
    {
        _Unknown,
        _4K,
    }
}
