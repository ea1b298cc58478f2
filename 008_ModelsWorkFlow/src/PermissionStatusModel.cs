namespace Models.WorkFlow
{
    /// <summary>A status of a time permission (table PermissionStatus), for the drop-down lists.</summary>
    public partial class PermissionStatusModel
    {
        public int PermissionStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
