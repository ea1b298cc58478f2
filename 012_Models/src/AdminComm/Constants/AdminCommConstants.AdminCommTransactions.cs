namespace Models.AdminComm.Constants
{
    /// <summary>Privilege codes of administrative communications screens checked by name.</summary>
    public enum ScreenCodeKind
    {
        TransactionEnquiryReply = 47012
    }

    /// <summary>Authority.AuthorityKind (as CommonHelper.GetAuthorityKinds lists them).</summary>
    public enum AuthorityKinds
    {
        Ceo = 1,
        Ac = 2,
        ACAuthority = 2,
        Administration = 2,
        Other = 3
    }

    /// <summary>Authority.AuthorityLevel: a department manager's authority (the default) or the AC manager/committee.</summary>
    public enum AuthorityLevels
    {
        Manager = 1,
        ACMangerOrCommitee = 2
    }

    /// <summary>AC_TransactionEnquiry.Status (2: at the CEO, as the reply screen reads it).</summary>
    public enum EnquiryStatusKinds : byte
    {
        New = 0,
        Replied = 1,
        ToCEO = 2,
        Rejected = 3,
        ForwardToPenalityManger = 4,
        ResSentToCEO = 5,
        Finished = 6
    }

    /// <summary>Notification.NotificationTypeCode of the AC notifications (Models.Common.NotificationTypes).</summary>
    public enum NotificationTypeKinds
    {
        TransactionEnquiry = 13
    }
}

namespace Models.Common.Constants
{
    /// <summary>The type codes the notifications are saved with.</summary>
    public static class TypesConstants
    {
        /// <summary>Notification.NotificationTypeCode (the values of Models.Common.NotificationTypes).</summary>
        public enum NotificationTypes
        {
            TransactionEnquiry = 13
        }
    }
}
