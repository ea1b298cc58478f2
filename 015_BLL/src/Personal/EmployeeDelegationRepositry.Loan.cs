using System;
using System.Data.SqlClient;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeDelegationRepositry
    {
        /// <summary>
        /// Who signs instead of the employee employeeCode on the given date for the request type: the delegate (DelegatorId) of the
        /// employee's active delegation (RowStatusCode 1) covering the date whose request types (Emp_DelegationDetail.DelegationTypeId)
        /// include it, unless the request is the delegate's own. Null when nobody stands in.
        /// </summary>
        public EmployeeModel GetDelegatorId(DateTime date, int employeeCode, RequestType requestType, int requestEmployeeId)
        {
            int? delegatorId;
            using (var connection = new SqlConnection(ConnectionString))
            {
                delegatorId = connection.QueryFirstOrDefault<int?>(
                    "SELECT TOP 1 d.DelegatorId FROM Emp_Delegation d WHERE d.EmployeeId = @employeeCode AND d.RowStatusCode = 1 " +
                    "AND CAST(@date AS date) BETWEEN CAST(d.FromDate AS date) AND CAST(d.ToDate AS date) " +
                    "AND EXISTS (SELECT 1 FROM Emp_DelegationDetail dd WHERE dd.DelegationId = d.DelegationId AND dd.DelegationTypeId = @requestTypeId) " +
                    "AND d.DelegatorId <> @requestEmployeeId ORDER BY d.DelegationId DESC",
                    new { date, employeeCode, requestTypeId = (int)requestType, requestEmployeeId });
            }
            if (delegatorId == null)
                return null;
            return new EmployeeRepository(ConnectionString, LanguageId).GetEmployeeByUserType(delegatorId, null, null);
        }
    }
}
