namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic submission status (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicSubmissionStatusModel
    {
        public int? SubmissionStatusCode { get; set; }
    }
}
