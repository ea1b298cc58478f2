using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A monthly effects request (table WF_MonthlyEffectsRequest): an addition or deduction of an amount to employees
    /// for a payroll year and period. Partial: other screens add their members in their own file.</summary>
    public partial class MonthlyEffectsRequestModel
    {
        public int? MasterRequestCode { get; set; }
        public int? MonthlyEffectTypeCode { get; set; }
        public decimal? Amount { get; set; }
        public int? PYear { get; set; }
        public int? Period { get; set; }
        public List<MonthlyEffectEmployeesModel> monthlyEffectEmployees { get; set; } = new List<MonthlyEffectEmployeesModel>();
    }
}
