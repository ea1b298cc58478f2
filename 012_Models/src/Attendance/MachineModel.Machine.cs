using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Attendance
{
    /// <summary>The machine screen's fields: one row of table MachineData (the clocks the machine app syncs), keyed MachineDataCode.</summary>
    public partial class MachineModel
    {
        public int? MachineCode { get; set; }
        [Required]
        public int MachineNo { get; set; }
        [Required]
        public string MachineName { get; set; }
        [Required]
        public string IPAddress { get; set; }
        public int PortNo { get; set; }
        public string InVal { get; set; }
        public string OutVal { get; set; }
        public bool HavePassword { get; set; }
        public string Password { get; set; }
        public int MachinDirection { get; set; }
        public bool IsActive { get; set; }
        public int GroupCode { get; set; }
        public int? MachineFunction { get; set; }
        public int? Audit_CreatedBy { get; set; }
        public DateTime? Audit_CreationDate { get; set; }
        public int? Audit_ModifiedBy { get; set; }
        public DateTime? Audit_ModificationDate { get; set; }
    }
}
