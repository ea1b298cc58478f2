using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>
    /// An employee's opinion on the elements pushed to him for a period of an evaluation type (table
    /// EvaluationTypeEmployeeElement), then the final elements approved (ApprovedByTypeCode 1 by the employee, 2 by the
    /// manager) and their final evaluation.
    /// </summary>
    public partial class EvaluationTypeEmployeeElementModel
    {
        public int? EvaluationTypeEmployeeElementCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int EmployeeCode { get; set; }
        public bool IsSentToManger { get; set; }
        public DateTime? SendToMangerDate { get; set; }
        public bool IsFinalSentToEmployee { get; set; }
        public DateTime? FinalSentToEmployeeDate { get; set; }
        public int? ApprovedByTypeCode { get; set; }
        public int? ApprovedByUserCode { get; set; }
        public bool IsEvaluated { get; set; }
        public DateTime? EvaluatedDate { get; set; }
        public int? EvaluatedByUserCode { get; set; }
        public int? EvaluateApprovedByTypeCode { get; set; }
        public int? EvaluateApprovedByUserCode { get; set; }
        public bool IsFinalEvaluated { get; set; }
        public DateTime? FinalEvaluateDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        [NotMapped]
        public string EmployeeName { get; set; }
        [NotMapped]
        public string EvaluationTypeName { get; set; }
        [NotMapped]
        public string EvaluationPeriodName { get; set; }
        [NotMapped]
        public List<EvaluationTypeEmployeeElementDetailModel> EvaluationTypeEmployeeElementDetails { get; set; } = new List<EvaluationTypeEmployeeElementDetailModel>();
        [NotMapped]
        public List<EvaluationTypeEmployeeElementFinalDetailModel> EvaluationTypeEmployeeElementFinalDetails { get; set; } = new List<EvaluationTypeEmployeeElementFinalDetailModel>();
    }

    /// <summary>An element of the employee's opinion (table EvaluationTypeEmployeeElementDetail).</summary>
    public partial class EvaluationTypeEmployeeElementDetailModel
    {
        public int? EvaluationTypeEmployeeElementDetailCode { get; set; }
        public int? EvaluationTypeEmployeeElementCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int? TargetValue { get; set; }
        public string Comment { get; set; }
        public bool IsApproved { get; set; }
        [NotMapped]
        public string CategoryName { get; set; }
        [NotMapped]
        public string ElementName { get; set; }
        [NotMapped]
        public string ElementDescription { get; set; }
    }

    /// <summary>A final (approved) element with its actual value (table EvaluationTypeEmployeeElementFinalDetail).</summary>
    public partial class EvaluationTypeEmployeeElementFinalDetailModel
    {
        public int? FinalDetailCode { get; set; }
        public int EvaluationTypeEmployeeElementCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int? TargetValue { get; set; }
        public decimal? ActualValue { get; set; }
        public decimal? NewActualValue { get; set; }
        public string Comment { get; set; }
        public bool IsApproved { get; set; }
        [NotMapped]
        public string CategoryName { get; set; }
        [NotMapped]
        public string ElementName { get; set; }
        [NotMapped]
        public string ElementDescription { get; set; }
        [NotMapped]
        public EvaluationTypeEmployeeElementModel EvaluationTypeEmployeeElement { get; set; }
    }
}
