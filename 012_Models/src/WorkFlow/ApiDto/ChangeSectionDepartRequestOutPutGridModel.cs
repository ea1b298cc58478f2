namespace Models.WorkFlow.ApiDto
{
    /// <summary>A row of the change-of-section/department requests' search, as the workflow web API returns it.</summary>
    public class ChangeSectionDepartRequestOutPutGridModel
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
