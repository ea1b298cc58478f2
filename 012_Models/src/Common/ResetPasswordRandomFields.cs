namespace Models.Common
{
    /// <summary>
    /// The fields the random-password e-mail template may show (@Model.UserName, @Model.Password, @Model.Name, @Model.Arabic_Name).
    /// </summary>
    public class ResetPasswordRandomFields
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string Arabic_Name { get; set; }

        public string Name { get; set; }
    }
}
