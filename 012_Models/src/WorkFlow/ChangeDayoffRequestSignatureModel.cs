namespace Models.WorkFlow
{
    /// <summary>Change Dayoff Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayoffRequestSignatureModel
    {
    }
}
