using System;

namespace Models.WorkFlow
{
    public partial class ResignationRequestReportModel
    {
        public int ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public DateTime? ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public string Notes { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }
}
