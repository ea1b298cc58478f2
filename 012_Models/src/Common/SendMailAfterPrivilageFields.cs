namespace Models.Common
{
    /// <summary>
    /// The fields of the mail sent after a user's or group's privileges change, filled into its template.
    /// </summary>
    public class SendMailAfterPrivilageFields
    {
        public string ChangePrivilageByName { get; set; }

        public string ChangePrivilageByNameAr { get; set; }

        public string UserOrGroupName { get; set; }

        public string UserOrGroupNameAr { get; set; }
    }
}
