using System;
using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>The search of the transaction lists: the user's authorities and location, and the filters of the screen.</summary>
    public partial class TransactionSearch
    {
        /// <summary>The authorities of the signed-in user: a transaction of, or sent to, one of them is listed.</summary>
        public IEnumerable<int?> MyAuthoritiesIdz { get; set; }
        public int? LocationCode { get; set; }
        public int SrchACMode { get; set; }
        public bool IsAcAuthority { get; set; }
        public bool CanExportTransaction { get; set; }
        public long? SrchTransactionSerial { get; set; }
        public string SrchSubject { get; set; }
        public DateTime? SrchTransactionDate { get; set; }
        public DateTime? SrchToTransactionDate { get; set; }
        public int? SrchTransactionStatusCode { get; set; }
        /// <summary>1 external, 2 internal, null both.</summary>
        public int? SrchIsExternal { get; set; }
        public int? SrchLocationCode { get; set; }
        /// <summary>The locations of the user (reports).</summary>
        public List<int> srchUserLocations { get; set; }
        /// <summary>The authorities the transactions wait at (reports).</summary>
        public List<int?> SrchOnAuthorityPending { get; set; }
        public List<int?> SrchAuthorityCodeList { get; set; }
        public int SrchSecurityUserCode { get; set; }
    }

    /// <summary>The search of the employees' transactions.</summary>
    public class EmpTransactionSearch
    {
        public int SrchUserCode { get; set; }
        public int? SrchLocationCode { get; set; }
        public int? SrchEmployeeCode { get; set; }
        public int? SrchTransactionTypeCode { get; set; }
        public int? SrchTransactionStatusCode { get; set; }
        public DateTime? SrchFromDate { get; set; }
        public DateTime? SrchToDate { get; set; }
    }
}
