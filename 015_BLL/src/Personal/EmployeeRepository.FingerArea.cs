using System.Collections.Generic;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employee reads of the finger area screen.</summary>
    public partial class EmployeeRepository
    {
        /// <summary>The active employees whose codes are given.</summary>
        public List<EmployeeModel> GetEmployeesByIDs(List<int> employeeCodes)
        {
            return Search(null, true, employeeCodes, null, 0, 0);
        }
    }
}
