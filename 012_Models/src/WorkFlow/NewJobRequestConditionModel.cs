namespace Models.WorkFlow
{
    /// <summary>New Job Request Condition Model, as the workflow web API takes and returns it.</summary>
    public partial class NewJobRequestConditionModel
    {
    }
}
