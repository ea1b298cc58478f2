namespace Models.WorkFlow.ApiDto
{
    /// <summary>A request (its master record) as the workflow web API takes and returns it; MasterRequestCode is its key.</summary>
    public partial class ApiMasterRequestsModel
    {
        public int? MasterRequestCode { get; set; }
    }
}
