using Renvetec.Api.Common;

namespace Assets.Scripts.Models
{
    /// <summary>
    /// What the user typed to create an account, and the error of the last try.
    /// </summary>
    public class NewAccountInformation
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public ErrorCode Error { get; set; }
    }
}
