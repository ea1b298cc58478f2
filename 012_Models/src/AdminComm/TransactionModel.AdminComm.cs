using System;

namespace Models.AdminComm
{
    /// <summary>The members of a transaction that the transaction lists (archive, pending) show.</summary>
    public partial class TransactionModel
    {
        public DateTime TransactionDate { get; set; }
        public string TransactionDateHijri { get; set; }
        public bool IsExternal { get; set; }
        public int? LocationCode { get; set; }
        public string AuthorityName { get; set; }
        public string TransactionStatusName { get; set; }
        /// <summary>The authority the transaction waits at (pending lists).</summary>
        public int? PendingAuthorityCode { get; set; }
        public string PendingAuthorityName { get; set; }
        public DateTime? SendingDate { get; set; }
        /// <summary>The date the transaction was referred to the authority it waits at (same as SendingDate).</summary>
        public DateTime ReferralDate { get; set; }
        public string Comment { get; set; }
        public string LocationName { get; set; }
        /// <summary>The transaction's number as shown on its documents.</summary>
        public string TransactionEncode { get; set; }
    }
}
