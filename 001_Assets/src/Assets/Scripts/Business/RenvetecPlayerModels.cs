/*
 * Internal string constants for player model names: five spelled-out Renvetec names, several with
 * spaces such as "Renvetec 4K HDR", and three short ZAP codes.
 */
namespace Assets.Scripts.Business
{
    static class RenvetecPlayerModels
    {
        public const string Renvetec = "Renvetec";
        public const string Renvetec4KHDR = "Renvetec 4K HDR";
        public const string RenvetecPlayerSignature = "Renvetec Player Signature";
        public const string RenvetecPlayerReference = "Renvetec Player Reference";
        public const string RenvetecPlayerNeo = "Renvetec Player Neo";
        public const string ZAP005 = "ZAP005";
        public const string ZAP006 = "ZAP006";
        public const string ZAP007 = "ZAP007";
    }
}
