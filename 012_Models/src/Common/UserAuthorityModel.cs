namespace Models.Common
{
    /// <summary>An authority (a signing office of a location) that the user holds.</summary>
    public class UserAuthorityModel
    {
        public int AuthorityCode { get; set; }
        public int AuthorityKind { get; set; }
        public string AuthorityName { get; set; }
        public int? LocationCode { get; set; }
        public string AuthoritySerial { get; set; }
    }
}
