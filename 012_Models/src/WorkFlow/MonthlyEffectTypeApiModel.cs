namespace Models.WorkFlow
{
    /// <summary>A kind of monthly effect (addition or deduction), kept by the ERP web API.</summary>
    public partial class MonthlyEffectTypeApiModel
    {
        public int? MonthlyEffectTypeCode { get; set; }
    }
}
