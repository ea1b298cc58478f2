namespace Models.WorkFlow
{
    /// <summary>Housing Employee Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class HousingEmployeeRequestOutPutGridModel
    {
    }
}
