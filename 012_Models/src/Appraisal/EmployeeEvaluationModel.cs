using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeEvaluationModel
    {
        public int? EmployeeEvaluationCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? EvaluatorCode { get; set; }
        public DateTime? EvaluationDate { get; set; }
        public int? EmployeeEvaluationStatusCode { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public string EmployeeDivisionCode { get; set; }
        public string EmployeeDepartmentCode { get; set; }
        public string EmployeeSectionCode { get; set; }
        public List<EmployeeEvaluationCategoryModel> EmployeeEvaluationCategories { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public decimal? Percentage { get; set; }
    }
}
