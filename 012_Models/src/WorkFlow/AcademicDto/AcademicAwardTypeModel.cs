namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An award type as the academic workflow web API returns it.</summary>
    public partial class AcademicAwardTypeModel
    {
        public int? AwardTypeCode { get; set; }
    }
}
