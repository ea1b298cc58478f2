namespace Models.WorkFlow
{
    /// <summary>Employee Data Type Model, as the workflow web API takes and returns it.</summary>
    public partial class EmployeeDataTypeModel
    {
    }
}
