using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>A category of an evaluation type with its share (table EvaluationTypeCategory), as the type's and the departments' screens show it.</summary>
    public partial class EvaluationTypeCategoryModel
    {
        public int EvaluationTypeCategoryCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public decimal? Percentage { get; set; }
        public bool IsMandatory { get; set; }
        public decimal? WeightKPI { get; set; }
        public decimal? WeightCompetency { get; set; }
        public int? AttendancePointSetupCode { get; set; }
        public bool IgnoreHierarchyEvaluation { get; set; }
        [NotMapped]
        public string AppraisalCategoryName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
        [NotMapped]
        public int? CalculationMethodCode { get; set; }
        [NotMapped]
        public bool? IsCalculated { get; set; }
        [NotMapped]
        public int CategoryTypeCode { get; set; }
        [NotMapped]
        public int DepartmentEvaluationCode { get; set; }
        [NotMapped]
        public bool IsStatusChanged { get; set; }
        [NotMapped]
        public bool IsAdded { get; set; }
        [NotMapped]
        public bool IsDeleted { get; set; }
    }
}
