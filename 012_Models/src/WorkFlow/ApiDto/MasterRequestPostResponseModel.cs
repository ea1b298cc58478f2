namespace Models.WorkFlow.ApiDto
{
    /// <summary>What the workflow web API answers when a request is added or edited.</summary>
    public partial class MasterRequestPostResponseModel
    {
    }
}
