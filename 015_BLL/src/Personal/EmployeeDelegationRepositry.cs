using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.Personal
{
    /// <summary>Employee delegations (tables Emp_Delegation and Emp_DelegationDetail, assumed from the model names), with Dapper.
    /// PARTIAL: the delegation screen adds its members in its own file.</summary>
    public partial class EmployeeDelegationRepositry : BaseRepository
    {
        public EmployeeDelegationRepositry(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn(string alias)
        {
            return alias + (LanguageId == Languages.Arabic ? ".Arabic_Name" : ".English_Name");
        }

        /// <summary>The delegation a signer is asked to approve: who delegates to whom, when, and the delegated request types named
        /// from the given list (in the user's language); null when there is no such delegation.</summary>
        public EmpDelegationModel GetDelegationDetalsForReqSignById(int delegationId, List<RequestTypeModel> requestTypes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var delegation = connection.QueryFirstOrDefault<EmpDelegationModel>(
                    "SELECT d.DelegationId, d.EmployeeId, d.DelegatorId, d.FromDate, d.ToDate, d.RowStatusCode, " +
                    NameColumn("e") + " AS EmployeeName, " + NameColumn("g") + " AS DelegationName " +
                    "FROM Emp_Delegation d LEFT JOIN Employee e ON e.EmployeeCode = d.EmployeeId LEFT JOIN Employee g ON g.EmployeeCode = d.DelegatorId " +
                    "WHERE d.DelegationId = @delegationId", new { delegationId });
                if (delegation == null)
                    return null;

                delegation.Emp_DelegationDetail = connection.Query<EmpDelegationDetailModel>(
                    "SELECT DelegationId, DelegationTypeId FROM Emp_DelegationDetail WHERE DelegationId = @delegationId", new { delegationId }).ToList();
                foreach (var detail in delegation.Emp_DelegationDetail)
                {
                    var requestType = requestTypes?.FirstOrDefault(p => p.RequestTypeId == detail.DelegationTypeId);
                    if (requestType != null)
                        detail.RequestTypeName = LanguageId == Languages.Arabic ? requestType.RequestTypeName : requestType.RequestTypeNameEn;
                }
                return delegation;
            }
        }
    }
}
