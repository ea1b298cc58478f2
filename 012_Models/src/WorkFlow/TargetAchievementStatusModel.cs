namespace Models.WorkFlow
{
    /// <summary>Target Achievement Status Model, as the workflow web API takes and returns it.</summary>
    public partial class TargetAchievementStatusModel
    {
    }
}
