namespace Models.Common
{
    /// <summary>
    /// Who may be put forward for a candidacy type (a lookup row: code and name in the user's language).
    /// </summary>
    public class CandidatesTypeModel
    {
        public int CandidatesTypeCode { get; set; }

        public string Name { get; set; }
    }
}
