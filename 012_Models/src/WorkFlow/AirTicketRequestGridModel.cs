namespace Models.WorkFlow
{
    /// <summary>Air Ticket Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class AirTicketRequestGridModel
    {
        public int? AirTicketRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public System.DateTime? TicketFromDate { get; set; }
        public System.DateTime? TicketToDate { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte? DepartmentApproval { get; set; }
    }
}
