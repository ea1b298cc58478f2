namespace Models.Common
{
    /// <summary>A group of users sharing privileges (table SecurityGroup).</summary>
    public class SecurityGroupModel
    {
        public int? SecurityGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
        /// <summary>The rank of the group; a user sees the groups at or below the rank of the user's own group.</summary>
        public int SecurityLevel { get; set; }

        public int? GeneralType { get; set; }
        public bool IsDefault { get; set; }
        public bool IsEditable { get; set; }
    }
}
