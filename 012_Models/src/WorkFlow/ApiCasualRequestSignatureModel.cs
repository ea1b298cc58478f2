namespace Models.WorkFlow
{
    /// <summary>Api Casual Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiCasualRequestSignatureModel
    {
    }
}
