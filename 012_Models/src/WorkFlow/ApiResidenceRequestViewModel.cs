namespace Models.WorkFlow
{
    /// <summary>Api Residence Request View Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiResidenceRequestViewModel
    {
    }
}
