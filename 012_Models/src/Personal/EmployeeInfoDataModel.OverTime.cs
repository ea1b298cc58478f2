using System.Collections.Generic;
using Models.Base;

namespace Models.Personal
{
    public partial class EmployeeInfoDataModel
    {
        /// <summary>The sections (working groups) the employee may do overtime in.</summary>
        public List<LookupModel> EmpSections { get; set; }
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
        public double? SalaryForHour { get; set; }
        public bool IsOverloadBudget { get; set; }
        public string EmpCostCenter { get; set; }
    }
}
