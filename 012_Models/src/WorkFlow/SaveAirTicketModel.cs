namespace Models.WorkFlow
{
    /// <summary>Save Air Ticket Model, as the workflow web API takes and returns it.</summary>
    public partial class SaveAirTicketModel
    {
    }
}
