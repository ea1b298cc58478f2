namespace Models.WorkFlow
{
    /// <summary>Time Sheet Request Detail Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class TimeSheetRequestDetailOutPutGridModel
    {
    }
}
