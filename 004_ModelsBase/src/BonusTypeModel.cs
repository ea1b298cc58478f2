namespace Models.Base
{
    /// <summary>A kind of bonus, kept by the ERP web API (used by the workflow and payroll areas alike).</summary>
    public partial class BonusTypeModel
    {
        public int? BonusTypeCode { get; set; }
    }
}
