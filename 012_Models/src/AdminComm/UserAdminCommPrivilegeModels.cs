namespace Models.AdminComm
{
    /// <summary>The members of a level that the users' privileges screen reads and posts.</summary>
    public partial class SecurityUserLevelModel
    {
        public int? SecurityUserCode { get; set; }
        /// <summary>Whether the user (a user of the group) is given the level.</summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>A transaction type a user may handle (table AC_SecurityUserTransType).</summary>
    public class SecurityUserTransTypeModel
    {
        public int? SecurityUserCode { get; set; }
        public int TransactionTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>An authority of the location a user may send (export) transactions from (table AC_SecurityUserExportAuthority).</summary>
    public class SecurityUserExportAuthorityModel
    {
        public int? SecurityUserCode { get; set; }
        public int AuthorityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public bool IsSelected { get; set; }
    }
}
