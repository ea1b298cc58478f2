using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    /// <summary>
    /// The categories, with their shares, a department (or a section or position of it) uses for a period of an
    /// evaluation type instead of the type's own (table DepartmentEvaluation).
    /// </summary>
    public partial class DepartmentEvaluationModel
    {
        public int? DepartmentEvaluationCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public List<DepartmentEvaluationCategoryModel> DepartmentEvaluationCategories { get; set; } = new List<DepartmentEvaluationCategoryModel>();

        /// <summary>Takes the evaluation's keys from the screen's filters.</summary>
        public void FillAddProperties(DepartmentEvaluationSearch search)
        {
            EvaluationTypeCode = search.SrchEvaluationTypeCode.GetValueOrDefault();
            EvaluationPeriodCode = search.SrchEvaluationPeriod.GetValueOrDefault();
            DepartmentCode = search.SrchDepartmentCode;
            SectionCode = search.SrchSectionCode;
            PositionCode = search.SrchPositionCode;
        }
    }
}
