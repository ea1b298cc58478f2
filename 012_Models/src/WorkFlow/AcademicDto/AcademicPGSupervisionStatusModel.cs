namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic pgsupervision status (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicPGSupervisionStatusModel
    {
        public int? PGSupervisionStatusCode { get; set; }
    }
}
