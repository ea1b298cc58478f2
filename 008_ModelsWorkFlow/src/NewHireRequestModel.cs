using System;

namespace Models.WorkFlow
{
    /// <summary>
    /// A request to hire a new employee (table WF_NewHireRequest): the employee to be, the unit and contract,
    /// the track it is signed along, and its state. The class is partial: the request screen adds what it needs.
    /// </summary>
    public partial class NewHireRequestModel
    {
        public int? NewHireRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public int? LocationCode { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public int? ForeignerUserCode { get; set; }
        public string FileName { get; set; }
        public string EmployeeImage { get; set; }
        public bool? Closed { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
    }
}
