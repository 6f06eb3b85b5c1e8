/*
 * Seven application behaviour modes; Standard is zero, so it is the default.
 */
namespace Assets.Scripts.Business
{
    public enum RenvetecBehaviourModeEnum
    {
        Standard,
        ReadOnly,
        Integrator,
        Administrator,
        Docked,
        CloudMultiUser,
        ZBoxServer
    }
}
