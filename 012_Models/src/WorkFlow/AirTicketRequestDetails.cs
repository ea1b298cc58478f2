namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Details, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestDetails
    {
    }
}
