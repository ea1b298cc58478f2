using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    public partial class AppraisalElementEmployeeModel
    {
        public int? AppraisalElementEmployeeCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int EmployeeCode { get; set; }
        [NotMapped]
        public string EmployeeName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
