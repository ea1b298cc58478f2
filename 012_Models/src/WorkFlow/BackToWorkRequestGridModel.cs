namespace Models.WorkFlow
{
    /// <summary>Back To Work Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class BackToWorkRequestGridModel
    {
    }
}
