using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeEvaluationCurveModel
    {
        public int? EmployeeEvaluationCurveCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int CurveCode { get; set; }
        public int? CurveStatus { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public List<EmployeeEvaluationCurveDetailsModel> EmployeeEvaluationCurveDetails { get; set; } = new List<EmployeeEvaluationCurveDetailsModel>();
    }
}
