/*
 * Sort orders: by position, then by name, air date, duration, rating and add date, each both
 * ascending and descending.
 */
namespace Assets.Scripts.Business
{
    internal enum SortMethods
    {
        ByPosition,
        ByNameASC,
        ByNameDESC,
        ByAiredASC,
        ByAiredDESC,
        ByDurationASC,
        ByDurationDESC,
        ByRatingASC,
        ByRatingDESC,
        ByAddDateASC,
        ByAddDateDESC,
    }
}
