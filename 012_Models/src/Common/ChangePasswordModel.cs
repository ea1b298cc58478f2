using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A user's (or foreigner's) change of password, with the password policy it must meet.
    /// </summary>
    public class ChangePasswordModel
    {
        public int SecurityUserCode { get; set; }

        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string OldPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Compare("Password")]
        public string ConfirmPassword { get; set; }

        public int PasswordCount { get; set; }

        public bool PasswordCharacters { get; set; }

        public bool PasswordSymbols { get; set; }

        public bool PasswordNumber { get; set; }
    }
}
