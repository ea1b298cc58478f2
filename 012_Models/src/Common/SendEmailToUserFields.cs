namespace Models.Common
{
    /// <summary>
    /// The fields the e-mail template sent to a new user may show (@Model.UserName, @Model.UserNameEn, @Model.UserNameAr).
    /// </summary>
    public class SendEmailToUserFields
    {
        public string UserName { get; set; }

        public string UserNameEn { get; set; }

        public string UserNameAr { get; set; }
    }
}
