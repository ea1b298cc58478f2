namespace Models.Base
{
    /// <summary>A vacation's air ticket need (WF_VacationRequest.AirTicketRequired, a bit): NeedTicket when the vacation asks for one.</summary>
    public enum AirTicketRequest : byte
    {
        NeedTicket = 1
    }
}
