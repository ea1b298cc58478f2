namespace Models.WorkFlow.ApiDto
{
    /// <summary>A signature on a request, as the workflow web API takes and returns it.</summary>
    public partial class ApiMasterRequestsSignatureModel
    {
    }
}
