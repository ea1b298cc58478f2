namespace Models.WorkFlow
{
    /// <summary>Casual Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class CasualRequestSignatureGridModel
    {
    }
}
