using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IEmployeePrivilegeAppService
    {
        List<EmployeePrivilegeModel> GetAll();
    }

    public partial class EmployeePrivilegeAppService
    {
        /// <summary>The supervisors: the employees given sections or employees to evaluate.</summary>
        public List<EmployeePrivilegeModel> GetAll()
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeePrivilegeModel>("SELECT DISTINCT EmployeeCode AS SupervisorEmployeeCode FROM SupervisorPrivilegeSection WHERE EmployeeCode IS NOT NULL " +
                    "UNION SELECT SupervisorCode FROM SupervisorPrivilegeEmployee WHERE SupervisorCode IS NOT NULL").ToList();
            }
        }
    }
}
