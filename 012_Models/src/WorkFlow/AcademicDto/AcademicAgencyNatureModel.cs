namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic agency nature (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicAgencyNatureModel
    {
        public int? AgencyNatureCode { get; set; }
    }
}
