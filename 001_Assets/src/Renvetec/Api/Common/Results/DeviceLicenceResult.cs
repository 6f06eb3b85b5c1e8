namespace Renvetec.Api.Common.Results
{
    public class DeviceLicenceResult
    {
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// The licence the server issued for this device, as it is stored.
        /// </summary>
        public string Licence { get; set; }
    }
}
