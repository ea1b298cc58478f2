namespace Models.WorkFlow
{
    /// <summary>New Employees Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class NewEmployeesRequestGridModel
    {
        public int? NewEmployeesRequestCode { get; set; }
        public int RequiredNumber { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
    }
}
