namespace Models.WorkFlow
{
    /// <summary>Air Ticket Offer Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketOfferModel
    {
    }
}
