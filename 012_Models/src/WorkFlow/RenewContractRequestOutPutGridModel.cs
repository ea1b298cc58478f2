namespace Models.WorkFlow
{
    /// <summary>Renew Contract Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class RenewContractRequestOutPutGridModel
    {
        public int? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string Notes { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte? DepartmentApproval { get; set; }
    }
}
