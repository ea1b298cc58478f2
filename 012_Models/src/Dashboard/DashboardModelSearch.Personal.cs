using System.Collections.Generic;

namespace Models.Dashboard
{
    public partial class DashboardModelSearch
    {
        /// <summary>The employees the user may see with the full option, comma separated.</summary>
        public string EmployeeCodesFullOption { get; set; }
        /// <summary>The departments picked on the screen, and the same comma separated for the query.</summary>
        public List<string> srchDepartments { get; set; }
        public string SrcDepartmentCodes { get; set; }
        /// <summary>The penalties picked, and the same comma separated.</summary>
        public List<int> PenaltyCodes { get; set; }
        public string SrcPenaltyCode { get; set; }
        /// <summary>The vacation types picked, and the same comma separated.</summary>
        public List<int> VacationCodes { get; set; }
        public string SrcVacationCode { get; set; }
        /// <summary>The locations picked, comma separated.</summary>
        public string SrchLocations { get; set; }
        /// <summary>1 male, 2 female.</summary>
        public byte? Sex { get; set; }
        public string CountryCode { get; set; }
    }
}
