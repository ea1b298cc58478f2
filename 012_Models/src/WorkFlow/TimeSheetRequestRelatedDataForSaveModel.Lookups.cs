using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>What the time sheet request form needs: the employee's cost center and the lists it offers.</summary>
    public partial class TimeSheetRequestRelatedDataForSaveModel
    {
        public string CostCenter { get; set; }
        public List<MonthlyEffectTypeApiModel> MonthlyEffectTypes { get; set; }
        public List<FactorTypeModel> FactorTypes { get; set; }
        public List<Models.Common.CurrencyModel> Curriences { get; set; }
        public List<LookUpModel> CostCenterTypes { get; set; }
        public List<BandSalaryModel> BandSalaries { get; set; }
    }
}
