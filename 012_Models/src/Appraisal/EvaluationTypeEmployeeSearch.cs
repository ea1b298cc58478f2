namespace Models.Appraisal
{
    /// <summary>The filters of the element approval screens' grids.</summary>
    public partial class EvaluationTypeEmployeeSearch : Models.Base.QuickSearchModel
    {
        public int? Id { get; set; }
        public int? EmployeeId { get; set; }
        public int? EvaluationTypeCode { get; set; }
        public int? EvaluationPeriodCode { get; set; }
        public int? SrchEvaluationTypeCode { get; set; }
        public int? SrchEvaluationPeriodCode { get; set; }
        public bool isFromFinal { get; set; }
    }
}
