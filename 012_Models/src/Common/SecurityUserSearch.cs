using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>The filters of the users list.</summary>
    public class SecurityUserSearch
    {
        public int? SrchUserCode { get; set; }
        public string SrchUserName { get; set; }
        public int? SrchEmpCode { get; set; }
        public int? SrchIsActive { get; set; }
        public int? SrchIsAdmin { get; set; }
        public int? SrchSecurityGroupCode { get; set; }
        public int? SrchRandomPasswordStatus { get; set; }
        public int? SrchLocationCode { get; set; }
        public List<int> SrchLocationCodeList { get; set; } = new List<int>();
        public string SrchDivitionCode { get; set; }
        public List<string> SrchUserSections { get; set; }
        public List<int?> SrchUserEmployees { get; set; }
    }
}
