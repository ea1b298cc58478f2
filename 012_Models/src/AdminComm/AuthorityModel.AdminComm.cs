namespace Models.AdminComm
{
    /// <summary>The members of an authority that its screen edits: its serials, inside the company and outside.</summary>
    public partial class AuthorityModel
    {
        public string AuthoritySerial { get; set; }
        public string ExternalAuthoritySerial { get; set; }
        public string LocationName { get; set; }
    }
}
