/*
 * Request bodies for the cloud API. Each derives from CloudRequest, so every one carries ApiKey on
 * top of its own values.
 */
using System;

namespace Renvetec.Api.Common
{
    // Requests to the cloud API. The function called is the type name without "Request".

    public abstract class CloudRequest
    {
        public Guid ApiKey { get; set; }
    }

    /// <summary>
    /// Adds nothing, so its body holds ApiKey alone.
    /// </summary>
    public class IsAliveRequest : CloudRequest
    {
    }

    public class AuthRequest : CloudRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }

    public class ValidationCodeRequest : CloudRequest
    {
        public string Email { get; set; }

        public string Code { get; set; }
    }

    public class CreateAccountRequest : CloudRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }

    /// <summary>
    /// The requests from here on also carry AuthKey; the account requests above them carry none.
    /// </summary>
    public class GetDeviceLicenceRequest : CloudRequest
    {
        public Guid AuthKey { get; set; }

        public string DeviceId { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// Same three values as GetDeviceLicenceRequest, declared in a different order; only the type
    /// tells them apart.
    /// </summary>
    public class ActivateTokenRequest : CloudRequest
    {
        public Guid AuthKey { get; set; }

        public string Token { get; set; }

        public string DeviceId { get; set; }
    }

    public class ContactSupportRequest : CloudRequest
    {
        public Guid AuthKey { get; set; }
    }

    public class SaveDatabaseInCloudRequest : CloudRequest
    {
        public Guid AuthKey { get; set; }

        public string Collection { get; set; }
    }

    public class ShareRequest : CloudRequest
    {
        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public string Email { get; set; }
    }
}
