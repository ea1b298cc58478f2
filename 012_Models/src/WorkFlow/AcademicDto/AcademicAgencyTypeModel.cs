namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic agency type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicAgencyTypeModel
    {
        public int? AgencyTypeCode { get; set; }
    }
}
