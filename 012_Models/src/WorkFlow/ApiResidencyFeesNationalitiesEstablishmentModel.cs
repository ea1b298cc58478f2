namespace Models.WorkFlow
{
    /// <summary>Api Residency Fees Nationalities Establishment Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiResidencyFeesNationalitiesEstablishmentModel
    {
    }
}
