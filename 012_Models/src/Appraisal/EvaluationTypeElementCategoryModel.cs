using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>
    /// The elements approved for the employees of a period of an evaluation type, pushed to them when sent (table
    /// EvaluationTypeElementCategory, its elements in EvaluationTypeElementCategoryDetail).
    /// </summary>
    public partial class EvaluationTypeElementCategoryModel
    {
        public int? EvaluationTypeElementCategoryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
        public int EvaluationTypeCode { get; set; }
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
        public int EvaluationPeriodCode { get; set; }
        public bool IsSentToEmployees { get; set; }
        public DateTime? SendToEmployeeDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        [NotMapped]
        public string EvaluationTypeName { get; set; }
        [NotMapped]
        public string EvaluationPeriodName { get; set; }
        [NotMapped]
        public List<EvaluationTypeElementCategoryDetailModel> EvaluationTypeElementCategoryDetails { get; set; } = new List<EvaluationTypeElementCategoryDetailModel>();
    }

    public partial class EvaluationTypeElementCategoryDetailModel
    {
        public int? EvaluationTypeElementCategoryDetailCode { get; set; }
        public int? EvaluationTypeElementCategoryCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        [NotMapped]
        public string CategoryName { get; set; }
        [NotMapped]
        public string ElementName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
