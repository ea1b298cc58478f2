namespace Models.Appraisal
{
    /// <summary>The category's limits on its elements (checked when a manager adds elements) and how it is calculated.</summary>
    public partial class AppraisalCategoryModel
    {
        public int? MaxElementsCount { get; set; }
        public double? MaxTargetValueElement { get; set; }
        public double? MinTargetValueElement { get; set; }
        public int? CalculationMethodCode { get; set; }
    }
}
