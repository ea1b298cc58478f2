namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic publication status (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicPublicationStatusModel
    {
        public int? PublicationStatusCode { get; set; }
    }
}
