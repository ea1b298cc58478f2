namespace Models.WorkFlow.ApiDto
{
    public partial class ApiRequestTypeModel
    {
        /// <summary>The request type sends notification mails (as RequestTypeModel.SendEmailNotification).</summary>
        public bool SendEmailNotification { get; set; }
    }
}
