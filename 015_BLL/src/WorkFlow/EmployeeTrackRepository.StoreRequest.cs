using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class EmployeeTrackRepository
    {
        /// <summary>The track of the user's own employee (SecurityUser.EmployeeCode) for the request type, or the type's default track.</summary>
        public EmployeeTrackModel GetUserTrack(int userCode, int requestTypeId)
        {
            int? employeeCode;
            using (var connection = new SqlConnection(ConnectionString))
            {
                employeeCode = connection.QueryFirstOrDefault<int?>("SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userCode", new { userCode });
            }
            return GetEmployeeTrack(employeeCode.GetValueOrDefault(), requestTypeId);
        }
    }
}
