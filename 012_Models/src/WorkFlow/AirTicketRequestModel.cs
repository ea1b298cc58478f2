namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestModel
    {
        public int? AirTicketRequestCode { get; set; }
    }
}
