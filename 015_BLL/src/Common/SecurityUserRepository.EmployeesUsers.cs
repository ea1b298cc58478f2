using System.Collections.Generic;
using System.Linq;
using Models.Common;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>The users of these employees (callers that hold optional employee codes; empty ones are skipped).</summary>
        public List<SecurityUserModel> GetEmployeesUsers(List<int?> employeeCodes)
        {
            return GetEmployeesUsers(employeeCodes.Where(p => p.HasValue).Select(p => p.Value).ToList());
        }
    }
}
