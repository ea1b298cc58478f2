using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeEvaluationItemModel
    {
        public int? EmployeeEvaluationItemCode { get; set; }
        public int? EmployeeEvaluationCode { get; set; }
        public int EmployeeEvaluationCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int? EvaluatorCode { get; set; }
        public decimal? Degree { get; set; }
        public decimal? Weight { get; set; }
    }
}
