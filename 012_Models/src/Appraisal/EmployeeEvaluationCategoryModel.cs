using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeEvaluationCategoryModel
    {
        public int EmployeeEvaluationCategoryCode { get; set; }
        public int EmployeeEvaluationCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public string AppraisalCategoryName { get; set; }
        public decimal? ActualValue { get; set; }
        public decimal? TargetValue { get; set; }
        public decimal? ActualPercentage { get; set; }
        public decimal? TargetPercentage { get; set; }
        public string Notes { get; set; }
        public int EmployeeCode { get; set; }
        public int? EvaluatorCode { get; set; }
    }
}
