using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>An element an evaluator evaluated an employee on in an evaluation category: its actual value against the target, and its weight.</summary>
    public partial class EmployeeEvaluationItemModel
    {
        public decimal? ActualValue { get; set; }
        public decimal? TargetValue { get; set; }
        public double? ElementWeight { get; set; }
        public int EvaluatedByEmpCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        [NotMapped]
        public string AppraisalElementName { get; set; }
        [NotMapped]
        public string AppraisalElementDescName { get; set; }
        [NotMapped]
        public int AppraisalElementGroupCode { get; set; }
        [NotMapped]
        public int AppraisalCategoryCode { get; set; }
        [NotMapped]
        public string AppraisalCategoryName { get; set; }
        /// <summary>The element cannot be changed (the manager's element already evaluated).</summary>
        [NotMapped]
        public bool IsDisable { get; set; }
        /// <summary>The element is one of the final elements approved with the employee (EvaluationTypeEmployeeElementFinalDetail).</summary>
        [NotMapped]
        public bool IsFromManger { get; set; }
    }

    /// <summary>The training courses an evaluator recommends for the evaluated employee in an evaluation category (table EvaluationItemCourse).</summary>
    public partial class EvaluationItemCourseModel
    {
        public int EmployeeEvaluationCategoryCode { get; set; }
        public int EmployeeCode { get; set; }
        public int EvaluatedByEmpCode { get; set; }
        public int CourseCode { get; set; }
    }

    /// <summary>The promotion status an evaluator recommends for the evaluated employee in an evaluation category (table EvaluationItemPromotionStatus).</summary>
    public partial class EvaluationItemPromotionStatusModel
    {
        public int EmployeeEvaluationCategoryCode { get; set; }
        public int EmployeeCode { get; set; }
        public int EvaluatedByEmpCode { get; set; }
        public int PromotionStatusCode { get; set; }
    }

    public partial class EvaluationItemCommentModel
    {
        public string TrainingNote { get; set; }
        /// <summary>The evaluator (EvaluatorCode) when the evaluation screen saves the comment.</summary>
        public int EvaluatedByEmpCode { get => EvaluatorCode ?? 0; set => EvaluatorCode = value; }
    }

    /// <summary>What the evaluation screen filters the elements by: the employee (and his unit and position), the categories and the element type.</summary>
    public partial class PositionsAppraisalElementSrch
    {
        public int EmployeeId { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int ElementTypeCode { get; set; }
        public System.Collections.Generic.List<int> appraisalCategoryCodesList { get; set; } = new System.Collections.Generic.List<int>();
    }

    public partial class EmployeeEvaluationModel
    {
        /// <summary>Whether the evaluator may still change the evaluation (an EvaluationStatus).</summary>
        [NotMapped]
        public int Status { get; set; }
        /// <summary>The evaluation is approved: no more changes.</summary>
        [NotMapped]
        public bool BlockEvaluate { get; set; }
    }

    public partial class AppraisalElementGroupModel
    {
        [NotMapped]
        public string AppraisalElementGroupName { get; set; }
    }
}

namespace Models.Appraisal
{
    public partial class EvaluationPeriodModel
    {
        /// <summary>The name of the period's evaluation type, in the reader's language (the evaluation notices).</summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string EvaluationTypeName { get; set; }
    }
}

namespace Models.Appraisal
{
    public partial class AppraisalCategoryModel
    {
        /// <summary>The least elements a manager's category is evaluated on (none: no minimum).</summary>
        public int? MinElementsCount { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool ForManagers => IsForManager ?? false;
    }
}
