namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic nurole (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicNURoleModel
    {
        public int? NURoleCode { get; set; }
    }
}
