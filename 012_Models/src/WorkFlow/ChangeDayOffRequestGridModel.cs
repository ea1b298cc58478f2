namespace Models.WorkFlow
{
    /// <summary>Change Day Off Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayOffRequestGridModel
    {
    }
}
