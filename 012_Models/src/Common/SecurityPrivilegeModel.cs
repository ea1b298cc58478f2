namespace Models.Common
{
    /// <summary>
    /// A privilege (table SecurityPrivilege): the right to open a menu's screen (PrivilegeType 1, Screen) or
    /// to run one of its actions (2), with its Arabic and English description.
    /// </summary>
    public class SecurityPrivilegeModel
    {
        public int ID { get; set; }

        public string DescriptionAR { get; set; }

        public string DescriptionEN { get; set; }

        public int SystemMenuCode { get; set; }

        public byte PrivilegeType { get; set; }
    }
}
