using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeEvaluationCurveDetailsModel
    {
        public int? EmployeeEvaluationCurveDetailCode { get; set; }
        public int EmployeeEvaluationCurveCode { get; set; }
        public int EmployeeCode { get; set; }
        public string SectionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string DivisionCode { get; set; }
        public int AppraisallevelCode { get; set; }
        public decimal? EvaluationPercentage { get; set; }
        public int Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
    }
}
