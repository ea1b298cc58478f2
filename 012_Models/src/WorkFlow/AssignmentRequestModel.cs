namespace Models.WorkFlow
{
    /// <summary>An assignment request's own part (ApiMasterRequestsModel.AssignmentRequestNavigations). Partial: the assignment
    /// request screen adds its fields in its own file.</summary>
    public partial class AssignmentRequestModel
    {
    }
}
