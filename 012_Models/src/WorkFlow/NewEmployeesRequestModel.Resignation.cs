using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The new-employees request's own fields, as its request screen reads and sends them.</summary>
    public partial class NewEmployeesRequestModel
    {
        public int RequiredNumber { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public int? CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public string FileName { get; set; }
        public string FileBase64 { get; set; }
        /// <summary>The employees the new ones replace: sent on save, read back on edit and details.</summary>
        public List<StaffReplacementModel> StaffReplacements { get; set; }
        public List<StaffReplacementModel> StaffReplacementNavigation { get; set; } = new List<StaffReplacementModel>();
    }

    /// <summary>An employee a new-employees request replaces, with when and why they leave.</summary>
    public partial class StaffReplacementModel
    {
        public int? NewEmployeesRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? SeparationDate { get; set; }
        public int? ResignationReasonCode { get; set; }
        /// <summary>The employee's contract end, as text (dd/MM/yyyy).</summary>
        public string ContractExpireDate { get; set; }
    }
}
