namespace Models.WorkFlow
{
    /// <summary>Master Requests Condition Model, as the workflow web API takes and returns it.</summary>
    public partial class MasterRequestsConditionModel
    {
    }
}
