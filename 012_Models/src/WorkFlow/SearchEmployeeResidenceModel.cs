namespace Models.WorkFlow
{
    /// <summary>Search Employee Residence Model, as the workflow web API takes and returns it.</summary>
    public partial class SearchEmployeeResidenceModel
    {
    }
}
