using System;
using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>An enquiry put to an authority on a transaction (table AC_TransactionEnquiry) and its first answer.</summary>
    public partial class TransactionEnquiryModel
    {
        public int? TransactionEnquiryId { get; set; }
        public int TransactionCode { get; set; }
        public long? TransactionSerial { get; set; }
        public string Subject { get; set; }
        public int? AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public string EnquiryContent { get; set; }
        public byte Status { get; set; }
        public int? AuthorityUserCode { get; set; }
        public string ReplyContent { get; set; }
        /// <summary>The department whose manager decides on a penalty, when the CEO forwards the enquiry.</summary>
        public string PenaltyDepartmentCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
    }

    /// <summary>A further answer on an enquiry (table AC_TransactionEnquiryReply): the user asked to answer and what he wrote.</summary>
    public partial class TransactionEnquiryReplyModel
    {
        public int TransactionEnquiryReplyId { get; set; }
        public int TransactionEnquiryId { get; set; }
        public int? UserCode { get; set; }
        public string ReplyContent { get; set; }
        /// <summary>The enquiry's status as the form shows it (the CEO picks rejected or forwarded).</summary>
        public byte Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public List<Reply> ReplyList { get; set; }
    }

    /// <summary>One answer shown under an enquiry: who wrote it, what and when.</summary>
    public class Reply
    {
        public string ReplyContent { get; set; }
        public string SecurityUserName { get; set; }
        public DateTime? ReplyDate { get; set; }
    }

    public partial class AuthorityModel
    {
        /// <summary>Authority.AuthorityLevel (Constants.AuthorityLevels; null is a manager's authority).</summary>
        public int? AuthorityLevel { get; set; }
        public string DepartmentCode { get; set; }
    }

    public partial class TransactionModel
    {
        public long? TransactionSerial { get; set; }
        public string PriorityDegreeName { get; set; }
        public string Body { get; set; }
    }
}
