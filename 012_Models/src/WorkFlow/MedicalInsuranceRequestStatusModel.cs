namespace Models.WorkFlow
{
    /// <summary>Medical Insurance Request Status Model, as the workflow web API takes and returns it.</summary>
    public partial class MedicalInsuranceRequestStatusModel
    {
    }
}
