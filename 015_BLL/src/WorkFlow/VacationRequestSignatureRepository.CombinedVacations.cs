using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class VacationRequestSignatureRepository
    {
        /// <summary>The vacations (WF_VacationRequest) still waiting for their department approval, for the signers' bridge list.
        /// The table keeps no start date: a vacation is listed by the day it was filed.</summary>
        public List<VacationRequestModel> GetVacationRequestByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationRequestModel>("SELECT VacationRequestId, ISNULL(EmployeeId, 0) AS EmployeeId, VacationTypeId, DaysCount, AddDate, AddDateHijri, " +
                    "AddDate AS FromDate, AddDateHijri AS FromDateHijri FROM WF_VacationRequest WHERE ISNULL(DepartmentApproval, 0) = 0 AND ISNULL(MainType, 0) = @mainType " +
                    "AND (@employeeId IS NULL OR EmployeeId = @employeeId) ORDER BY VacationRequestId DESC",
                    new { mainType = searchModel.SrchMainType.GetValueOrDefault(), employeeId = searchModel.SrchEmployeeId }).ToList();
            }
        }
    }
}
