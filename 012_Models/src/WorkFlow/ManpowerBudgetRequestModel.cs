using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A manpower budget request: the year and month it budgets, and the section's chosen positions.</summary>
    public partial class ManpowerBudgetRequestModel
    {
        public int? MasterRequestCode { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public string SectionCode { get; set; }
        public List<BudgetPositionModel> BudgetPositions { get; set; }
    }
}
