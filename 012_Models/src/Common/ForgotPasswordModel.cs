using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A foreigner's request for a new password, sent by e-mail to the account's address.
    /// </summary>
    public class ForgotPasswordModel
    {
        [Required]
        public string UserName { get; set; }

        [Required]
        [EmailAddress]
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
