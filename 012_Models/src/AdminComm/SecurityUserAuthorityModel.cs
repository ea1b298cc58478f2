using System;

namespace Models.AdminComm
{
    /// <summary>An authority given to a user in a location (table SecurityUserAuthority); each user has one default authority there.</summary>
    public class SecurityUserAuthorityModel
    {
        public int? SecurityUserAuthorityCode { get; set; }
        public int SecurityUserCode { get; set; }
        public string UserName { get; set; }
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public int? LocationCode { get; set; }
        public bool IsDefault { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
    }

    /// <summary>The search of the users' authorities.</summary>
    public class UserAuthoritySearch
    {
        public int? SrcLocationCode { get; set; }
        public int? SrcSecurityUserCode { get; set; }
        public int? SrcAuthorityCode { get; set; }
    }
}
