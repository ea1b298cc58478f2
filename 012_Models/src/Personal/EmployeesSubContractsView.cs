using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One of the employee's contracts (view EmployeesSubContractsView).</summary>
    public class EmployeesSubContractsView
    {
        public int EmployeeCode { get; set; }
        public int SubContractCode { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string ContractType { get; set; }
        public string Notes { get; set; }
    }
}
