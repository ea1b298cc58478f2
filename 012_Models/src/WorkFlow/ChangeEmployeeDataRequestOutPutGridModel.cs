namespace Models.WorkFlow
{
    /// <summary>Change Employee Data Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeEmployeeDataRequestOutPutGridModel
    {
    }
}
