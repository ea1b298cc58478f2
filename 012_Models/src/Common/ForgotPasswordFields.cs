namespace Models.Common
{
    /// <summary>
    /// The fields the forgotten-password e-mail template may show (@Model.UserName, @Model.VercationCode).
    /// </summary>
    public class ForgotPasswordFields
    {
        public string UserName { get; set; }

        public string VercationCode { get; set; }
    }
}
