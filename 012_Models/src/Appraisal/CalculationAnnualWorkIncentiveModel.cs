using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class CalculationAnnualWorkIncentiveModel
    {
        public int? CalculationAnnualWorkIncentiveCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int CurveCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public decimal? EvaluationPercentage { get; set; }
        public decimal? BasicSalary { get; set; }
        public int? AppraisallevelCode { get; set; }
        public string AppraisallevelName { get; set; }
        public decimal? Percentage { get; set; }
        public decimal? Amount { get; set; }
        public bool AddRequest { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public List<CalculationAnnualWorkIncentiveModel> ListCalcAnnualWorkIncentive { get; set; }
    }
}
