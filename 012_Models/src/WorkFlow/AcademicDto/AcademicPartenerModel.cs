namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic partener (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicPartenerModel
    {
        public int? PartnerCode { get; set; }
    }
}
