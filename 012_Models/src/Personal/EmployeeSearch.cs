using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>
    /// What an employee list is searched by: the user's scope (sections, departments, divisions, employees and
    /// own code), the locations, and the search fields of the screen (Srch...).
    /// </summary>
    public class EmployeeSearch
    {
        public EmployeeSearch()
        {
        }

        public EmployeeSearch(bool extButtonsEnabled)
        {
            ExtButtonsEnabled = extButtonsEnabled;
        }

        /// <summary>Whether the search panel shows its extra buttons.</summary>
        public bool ExtButtonsEnabled { get; set; }

        public int? EmpCode { get; set; }
        public int? LocationCode { get; set; }
        public List<string> SectionCode { get; set; }
        public List<string> DepartmentCode { get; set; }
        public List<string> DivisionCode { get; set; }
        public List<int> UserEmployees { get; set; }
        public List<int> UserEmployeesFullOption { get; set; }
        public List<int> SrchUserLocations { get; set; }
        public string SrcCountry { get; set; }
        public string SrcPositionCode { get; set; }
        public string SrchDivisionCode { get; set; }
        public string SrchDepartmentCode { get; set; }
        public string SrchSectionCode { get; set; }
        public int? SrchGeneralTypeCode { get; set; }
        public int? SrchLevelCode { get; set; }
        /// <summary>The finger area screen's employees: 1 = those of the area searched (SrchFingerAreaCode), else those to add.</summary>
        public int? SrchFingerAreaStatus { get; set; }
        public int? SrchFingerAreaCode { get; set; }
        public bool IsQuickSearch { get; set; }
        public string SrchQuickSearch { get; set; }
        public string Org4 { get; set; }
        public string Org5 { get; set; }
        public string Org6 { get; set; }
        public string Org7 { get; set; }
        public string Org8 { get; set; }
        public string Org9 { get; set; }
    }
}
