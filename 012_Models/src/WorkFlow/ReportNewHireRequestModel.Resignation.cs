using System;

namespace Models.WorkFlow
{
    public partial class ReportNewHireRequestModel
    {
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string LocationName { get; set; }
        public string TrackName { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }
}
