namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A publication type as the academic workflow web API returns it.</summary>
    public partial class AcademicPublicationTypeModel
    {
        public int? PublicationTypeCode { get; set; }
    }
}
