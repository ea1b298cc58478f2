namespace Models.Common
{
    /// <summary>
    /// The mark (a competency type, 1 weak to 5 excellent) given to a candidate for one quality standard.
    /// </summary>
    public class EmployeeCandidacyQualityModel
    {
        public int EmployeeCandidacyID { get; set; }

        public int QualityStandardCode { get; set; }

        public string QualityStandardName { get; set; }

        public int CompetencyType { get; set; }
    }
}
