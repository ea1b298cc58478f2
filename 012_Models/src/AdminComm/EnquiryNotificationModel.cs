namespace Models.AdminComm
{
    /// <summary>The count of enquiries on transactions waiting for the user.</summary>
    public class EnquiryNotificationModel
    {
        public int TotalCount { get; set; }
    }
}
