namespace Models.Common
{
    /// <summary>
    /// The search of the voting screens: the voting user, and the year, month and candidacy type voted on.
    /// </summary>
    public class IdealEmployeeSearch
    {
        public int SrchUserId { get; set; }

        public int? SrchYear { get; set; }

        public int? SrchMonth { get; set; }

        public int? SrchCandidacyTypeCode { get; set; }
    }
}
