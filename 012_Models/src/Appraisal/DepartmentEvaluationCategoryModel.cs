namespace Models.Appraisal
{
    /// <summary>A category of a department's evaluation, with its share (table DepartmentEvaluationCategory).</summary>
    public partial class DepartmentEvaluationCategoryModel
    {
        public int? DepartmentEvaluationCategoryCode { get; set; }
        public int DepartmentEvaluationCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public bool IsMandatory { get; set; }
        public decimal? Percentage { get; set; }
    }
}
