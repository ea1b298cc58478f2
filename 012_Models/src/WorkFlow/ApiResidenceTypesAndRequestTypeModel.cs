namespace Models.WorkFlow
{
    /// <summary>Api Residence Types And Request Type Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiResidenceTypesAndRequestTypeModel
    {
    }
}
