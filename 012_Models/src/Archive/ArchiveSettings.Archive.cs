using System;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Archive
{
    /// <summary>A tag (keyword) the users put on archived files (table ArchiveTage).</summary>
    public partial class TageModel
    {
        public int? TageCode { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? ModifiedBy { get; set; }
    }

    /// <summary>A user's delegation of his archive to another user for a period (table Arc_Delegation).</summary>
    public partial class Arc_DelegationModel
    {
        public int? DelegationId { get; set; }
        [Required]
        public int? UserCode { get; set; }
        [Required]
        public int? DelegatorUserCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string UserName { get; set; }
        public string DelegatorUserName { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? ModifiedBy { get; set; }
    }

    /// <summary>The search of the archive delegations (quick search in the two users' names).</summary>
    public partial class ArcDelegationSearch : QuickSearchModel
    {
        public int? SrchUserCode { get; set; }
    }

    /// <summary>A user's archive storage: the largest size his files may take (MB) and what they take now.</summary>
    public partial class UserArchiveStorageModel
    {
        public int UserCode { get; set; }
        public string UserName { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public decimal? MaxStorageSize { get; set; }
        public decimal FileSize { get; set; }
    }
}
