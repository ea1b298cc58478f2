namespace Models.WorkFlow
{
    /// <summary>Job Offer Request Model, as the workflow web API takes and returns it.</summary>
    public partial class JobOfferRequestModel
    {
    }
}
