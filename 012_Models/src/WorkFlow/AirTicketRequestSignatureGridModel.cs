namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestSignatureGridModel
    {
        public int? AirTicketRequestSignatureCode { get; set; }
        public int? AirTicketRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int? Approved { get; set; }
    }
}
