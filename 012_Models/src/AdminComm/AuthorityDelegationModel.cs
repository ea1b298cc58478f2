using System;

namespace Models.AdminComm
{
    /// <summary>
    /// A delegation of an authority's administrative communications for a period (table AC_AuthorityDelegation).
    /// </summary>
    public partial class AuthorityDelegationModel
    {
        public int? DelegationCode { get; set; }
        public int AuthorityCode { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int? RowStatusCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
    }
}
