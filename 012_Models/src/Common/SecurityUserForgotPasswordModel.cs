namespace Models.Common
{
    /// <summary>
    /// A user's request for a new password: the verification code sent to the user's e-mail.
    /// </summary>
    public class SecurityUserForgotPasswordModel
    {
        public string UserName { get; set; }

        public int VercationCode { get; set; }
    }
}
