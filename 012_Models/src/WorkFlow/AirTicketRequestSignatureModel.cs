namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestSignatureModel
    {
    }
}
