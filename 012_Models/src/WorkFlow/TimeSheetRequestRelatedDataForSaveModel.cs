namespace Models.WorkFlow
{
    /// <summary>Time Sheet Request Related Data For Save Model, as the workflow web API takes and returns it.</summary>
    public partial class TimeSheetRequestRelatedDataForSaveModel
    {
    }
}
