namespace Models.Common
{
    /// <summary>
    /// A penalty category that bars an employee from a candidacy type.
    /// </summary>
    public class CandidacyTypePenaltyModel
    {
        public int CandidacyTypeCode { get; set; }

        public int PenaltyCategoryCode { get; set; }

        public string PenaltyCategoryName { get; set; }
    }
}
