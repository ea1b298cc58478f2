using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A medical care of the employee or a relative (table EmployeeMedicalCare).</summary>
    public class MedicalCareModel
    {
        public int EmployeeCode { get; set; }
        public int? MedicalTypeCode { get; set; }
        public string MedicalTypeName { get; set; }
        public DateTime? CareDate { get; set; }
        public string Hospital { get; set; }
        public string PatientName { get; set; }
        public double? Cost { get; set; }
    }
}
