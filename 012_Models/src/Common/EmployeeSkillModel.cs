using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A skill of a given type recorded for an employee.
    /// </summary>
    public class EmployeeSkillModel
    {
        public int? EmployeeSkillCode { get; set; }

        [Required]
        public int EmployeeCode { get; set; }

        public string EmployeeName { get; set; }

        [Required]
        public int SkillTypeCode { get; set; }

        public string SkillTypeName { get; set; }

        public string Notes { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? ModificationDate { get; set; }
    }
}
