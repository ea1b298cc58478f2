using System;

namespace Models.Common
{
    /// <summary>
    /// A privilege given to a group of users (table SecurityGroupDetail).
    /// </summary>
    public class SecurityGroupDetailModel
    {
        public int SecurityGroupID { get; set; }

        public string GroupName { get; set; }

        public int PrivilegeID { get; set; }

        public DateTime? CreationDate { get; set; }

        public int? CreatedBy { get; set; }
    }
}
