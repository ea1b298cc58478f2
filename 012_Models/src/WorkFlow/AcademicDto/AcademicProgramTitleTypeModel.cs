namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic program title type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicProgramTitleTypeModel
    {
        public int? ProgramTitleTypeCode { get; set; }
    }
}
