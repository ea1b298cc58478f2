namespace Models.WorkFlow
{
    /// <summary>The new job part of a request (ApiMasterRequestsModel.NewJobRequestNavigations).</summary>
    public partial class NewJobRequestModel
    {
    }
}
