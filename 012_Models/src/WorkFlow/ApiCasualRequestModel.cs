namespace Models.WorkFlow
{
    /// <summary>Api Casual Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiCasualRequestModel
    {
        public int? CasualRequestCode { get; set; }
    }
}
