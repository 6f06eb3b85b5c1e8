/*
 * Kind of TechnicalInfo; LongTime is the only value and so the default.
 */
namespace Renvetec.Api.Common
{
    public enum TechnicalInfoTypeEnum
    {
        LongTime,
    }
}
