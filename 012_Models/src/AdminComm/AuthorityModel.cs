namespace Models.AdminComm
{
    /// <summary>
    /// An authority (an office that transactions are addressed to) of a location.
    /// </summary>
    public partial class AuthorityModel
    {
        public int? AuthorityCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }

        public int? LocationCode { get; set; }

        public int? AuthorityKind { get; set; }
    }
}
