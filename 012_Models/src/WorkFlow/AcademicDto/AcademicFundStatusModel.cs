namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A sponsoring fund status as the academic workflow web API returns it.</summary>
    public partial class AcademicFundStatusModel
    {
        public int? FundStatusCode { get; set; }
    }
}
