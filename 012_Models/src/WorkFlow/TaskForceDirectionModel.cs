namespace Models.WorkFlow
{
    /// <summary>Task Force Direction Model, as the workflow web API takes and returns it.</summary>
    public partial class TaskForceDirectionModel
    {
    }
}
