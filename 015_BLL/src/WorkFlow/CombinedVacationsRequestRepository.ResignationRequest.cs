using System;
using System.Data.SqlClient;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    public partial class CombinedVacationsRequestRepository
    {
        /// <summary>True when the employee has a vacation request (neither refused nor a cancel request) over any day of [fromDate, toDate].</summary>
        public bool CheckEmpHaveVacationRequestInDateForResignation(DateTime fromDate, DateTime toDate, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequest WHERE EmployeeId = @employeeCode " +
                    "AND CAST(FromDate AS date) <= CAST(@toDate AS date) AND CAST(ToDate AS date) >= CAST(@fromDate AS date) " +
                    "AND ISNULL(DepartmentApproval, 0) <> @rejected AND ISNULL(MainType, 0) = 0",
                    new { employeeCode, fromDate, toDate, rejected = (byte)RequestSignatureReply.Rejected }) > 0;
            }
        }
    }
}
