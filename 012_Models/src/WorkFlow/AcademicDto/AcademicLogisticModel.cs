namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic logistic (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicLogisticModel
    {
        public int? LogisticCode { get; set; }
    }
}
