using System;
using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>A step of a transaction (table AC_TransactionHistory): its status, who changed it, the releasing and the receiving authority.</summary>
    public class TransactionHistoryModel
    {
        public int TransactionHistoryCode { get; set; }
        public int TransactionCode { get; set; }
        public int TransactionStatusCode { get; set; }
        public int ChangedBy { get; set; }
        public DateTime ChangeDate { get; set; }
        public string ChangeDateHijri { get; set; }
        public string Comment { get; set; }
        public int? AuthorityReleaseCode { get; set; }
        public int? AuthorityExportCode { get; set; }
        public int? TransactionReplyCode { get; set; }
    }

    /// <summary>A transaction tied to another (table AC_TransactionRelated).</summary>
    public class TransactionRelatedModel
    {
        public int TransactionRelatedCode { get; set; }
        public int TransactionCode { get; set; }
        public int RelatedTransactionCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }

    /// <summary>An authority a transaction is sent to (table AC_TransactionAuthority).</summary>
    public class TransactionAuthorityModel
    {
        public int TransactionAuthorityCode { get; set; }
        public int TransactionCode { get; set; }
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public int? ActionTypeCode { get; set; }
        public DateTime? SendingDate { get; set; }
        public bool IsReplied { get; set; }
        public bool NeedReply { get; set; }
    }

    /// <summary>The members of a transaction that its referral (release or return to sender) sets.</summary>
    public partial class TransactionModel
    {
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public byte? TransactionYear { get; set; }
        public string AuthoritySerial { get; set; }
        public int? PriorityDegreeCode { get; set; }
        /// <summary>The issuing authority (its serials number the released transaction).</summary>
        public AuthorityModel AuthorityRelease { get; set; }
        public List<TransactionAuthorityModel> TransactionAuthorities { get; set; } = new List<TransactionAuthorityModel>();
        public List<TransactionHistoryModel> TransactionHistories { get; set; } = new List<TransactionHistoryModel>();
    }

    /// <summary>The enquiry's text as its form posts it, its Hijri date and the answers shown with it.</summary>
    public partial class TransactionEnquiryModel
    {
        public string Content { get => EnquiryContent; set => EnquiryContent = value; }
        public string CreationDateHijri { get; set; }
        public List<Reply> ReplyList { get; set; }
    }

    /// <summary>The search of the related transactions' window.</summary>
    public partial class TransactionSearch
    {
        public long? SrchTransactionSerialRelated { get; set; }
        public string SrchSubjectRelated { get; set; }
        public DateTime? SrchTransactionRelatedDate { get; set; }
        public DateTime? SrchToTransactionRelatedDate { get; set; }
        public int? SrchTransactionRelatedStatusCode { get; set; }
        public int? SrchIsExternalRelated { get; set; }

        /// <summary>The search as a query string (to come back to the list searched).</summary>
        public string ToQueryString()
        {
            var values = new List<string>();
            foreach (var property in GetType().GetProperties())
            {
                var value = property.GetValue(this);
                if (value == null || value is System.Collections.IEnumerable && !(value is string))
                    continue;
                var text = value is DateTime date ? date.ToString("yyyy-MM-dd") : value.ToString();
                values.Add(property.Name + "=" + Uri.EscapeDataString(text));
            }
            return string.Join("&", values);
        }
    }
}
