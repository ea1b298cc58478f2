namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An author order (first, second, ... author) as the academic workflow web API returns it.</summary>
    public partial class AcademicAuthorOrderModel
    {
        public int? AuthorOrderCode { get; set; }
    }
}
