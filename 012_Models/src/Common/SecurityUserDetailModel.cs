using System;

namespace Models.Common
{
    /// <summary>
    /// A privilege given to one user within a group (table SecurityUserDetail).
    /// </summary>
    public class SecurityUserDetailModel
    {
        public int SecurityUserID { get; set; }

        public string UserName { get; set; }

        public int SecurityGroupID { get; set; }

        public int PrivilegeID { get; set; }

        public DateTime? CreationDate { get; set; }

        public int? CreatedBy { get; set; }
    }
}
