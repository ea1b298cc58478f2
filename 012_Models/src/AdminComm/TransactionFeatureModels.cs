using System;
using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>An authority a transaction's image (a copy for information) is sent to (table AC_TransactionAuthorityImage).</summary>
    public class TransactionAuthorityImageModel
    {
        public int TransactionCode { get; set; }
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public List<byte?> locationCode { get; set; }
        public DateTime? SendImageDate { get; set; }
        public int? SendImageBy { get; set; }
    }

    /// <summary>A reply on a transaction (table AC_TransactionReply); a referral to the main company is saved as one.</summary>
    public class TransactionReplyModel
    {
        public int? TransactionReplyCode { get; set; }
        public int TransactionCode { get; set; }
        public int ReplyStatusCode { get; set; }
        public int AuthorityCode { get; set; }
        public int? ExportAuthorityCode { get; set; }
        public string ReplyBody { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public byte ConfidentialityDegree { get; set; }
        public byte BodyConfidentialityDegree { get; set; }
        public string TransactionEncode { get; set; }
        public string AuthorityName { get; set; }
        public string CreatedByName { get; set; }
    }

    /// <summary>AC_TransactionReply.ReplyStatusCode.</summary>
    public enum TransactionReplyStatus
    {
        New = 1,
        ReferralToMainCompany = 2
    }

    /// <summary>The images of a transaction (for the audit log of the features) and whether it went to several locations.</summary>
    public partial class TransactionModel
    {
        public bool? IsTransactionHasMultiLocation { get; set; }
        public List<TransactionAuthorityImageModel> TransactionImageAuthorities { get; set; } = new List<TransactionAuthorityImageModel>();
    }
}
