using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The academic request types of the consolidated academic report.</summary>
    public partial class RequestTypeRepository
    {
        /// <summary>
        /// The academic (master) request types whose report may be viewed with one of these privileges: each type names
        /// its report's view privilege in WF_RequestType.ReportViewPrivilegeId.
        /// </summary>
        public List<RequestTypeModel> GetAcademicRequestHaveReportViewPrivilege(List<int> userPrivileges)
        {
            var privileges = userPrivileges ?? new List<int>();
            if (privileges.Count == 0) return new List<RequestTypeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RequestTypeModel>(Select + "WHERE IsMasterRequest = 1 AND ReportViewPrivilegeId IN @privileges ORDER BY RequestTypeId",
                    new { privileges }).ToList();
            }
        }
    }
}
