namespace Models.AdminComm
{
    /// <summary>A level of the administrative communications that a user may act on (table AC_SecurityUserLevel).</summary>
    public partial class SecurityUserLevelModel
    {
        public int LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
