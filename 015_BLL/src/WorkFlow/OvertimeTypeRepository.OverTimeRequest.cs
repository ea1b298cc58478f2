using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>What the overtime request screens read besides the requests: the time permissions and vacations an overtime
    /// may depend on, the cost centres, and the employees' tracks over the section's budget.</summary>
    public partial class PermissionRequestRepository
    {
        /// <summary>The employee's approved (not cancelled) time permission on the day, the latest ending one.</summary>
        public PermissionRequestModel CheckIfEmpHavePermissionHaveOverTime(int employeeCode, DateTime requestDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var row = connection.QueryFirstOrDefault("SELECT TOP 1 PermissionRequestId, TimeFrom, TimeTo FROM WF_PermissionRequest WHERE EmployeeId = @employeeCode " +
                    "AND CAST(PermissionsDate AS date) = @date AND DepartmentApproval = 1 AND ISNULL(MainType, 0) = 0 ORDER BY TimeTo DESC",
                    new { employeeCode, date = requestDate.Date });
                return row == null ? null : new PermissionRequestModel { PermissionRequestId = (long)row.PermissionRequestId, EmployeeId = employeeCode, TimeTo = ((DateTime?)row.TimeTo)?.TimeOfDay ?? TimeSpan.Zero };
            }
        }

        public TimeSpan GetPermissionRequestTimeTo(long permissionRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<DateTime?>("SELECT TimeTo FROM WF_PermissionRequest WHERE PermissionRequestId = @permissionRequestId",
                    new { permissionRequestId })?.TimeOfDay ?? TimeSpan.Zero;
            }
        }
    }

    public partial class CombinedVacationsRequestRepository
    {
        /// <summary>True when the employee has a vacation (not refused) over any day between the two dates (false without dates).</summary>
        public bool CheckEmpHaveVacationRequestInDate(DateTime fromDate, DateTime toDate, int employeeId) =>
            fromDate != default(DateTime) && CheckEmpHaveVacationRequestInDateForResignation(fromDate, toDate, employeeId);

        /// <summary>The employee's approved vacation over the dates (its hours, for a vacation by time); null when none.</summary>
        public CombinedVacationsRequestModel CheckIfEmpHaveVacationByTime(int employeeId, DateTime fromDate, DateTime toDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CombinedVacationsRequestModel>("SELECT TOP 1 CombinedVacationsRequestId, EmployeeId FROM WF_CombinedVacationsRequest " +
                    "WHERE EmployeeId = @employeeId AND ISNULL(MainType, 0) = 0 AND DepartmentApproval = 1 AND CAST(FromDate AS date) <= @toDate AND CAST(ToDate AS date) >= @fromDate",
                    new { employeeId, fromDate = fromDate.Date, toDate = toDate.Date });
            }
        }
    }
}

namespace BLL.Common
{
    public partial class LookupRepository
    {
        public bool CheckExistCostCenter(string costCenterCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM CostCenter WHERE CostCenterCode = @costCenterCode", new { costCenterCode }) > 0;
            }
        }

        public string GetCostCenterName(string costCenterCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>("SELECT " + (LanguageId == Models.Base.Languages.Arabic ? "Arabic_Name" : "Name") + " FROM CostCenter WHERE CostCenterCode = @costCenterCode",
                    new { costCenterCode });
            }
        }
    }

    public partial class VacationTypeRepository
    {
        public bool checVacationCode(int vacationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM VacationType WHERE VacationCode = @vacationCode", new { vacationCode }) > 0;
            }
        }
    }
}
