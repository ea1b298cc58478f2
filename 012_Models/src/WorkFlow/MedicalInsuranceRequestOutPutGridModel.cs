namespace Models.WorkFlow
{
    /// <summary>Medical Insurance Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class MedicalInsuranceRequestOutPutGridModel
    {
    }
}
