namespace Assets.Scripts.Helpers.UpdateHelpers
{
    /// <summary>
    /// Update helper of the companion service application.
    /// </summary>
    public class RenvetecServiceUpdateHelper : UpdateHelper
    {
        public RenvetecServiceUpdateHelper()
        {
            Application = "RenvetecService";
        }
    }
}
