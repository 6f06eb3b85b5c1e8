/*
 * Three timeout causes, with NoInternet at zero as the default.
 */
namespace Assets.Scripts.Business
{
    public enum TimeoutTypes
    {
        NoInternet,
        CloudDown,
        ServerDownOrSleeping,
    }
}
