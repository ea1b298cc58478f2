namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestGridModel
    {
    }
}
