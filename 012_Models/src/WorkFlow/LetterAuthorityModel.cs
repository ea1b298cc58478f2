namespace Models.WorkFlow
{
    /// <summary>An authority a letter may be addressed to, kept by the ERP web API.</summary>
    public partial class LetterAuthorityModel
    {
        public int? LetterAuthorityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
