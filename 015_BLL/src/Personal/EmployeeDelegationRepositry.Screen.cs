using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.Personal
{
    /// <summary>The employee delegation screen: delegations (Emp_Delegation) with their request types (Emp_DelegationDetail) and sections
    /// (Emp_DelegationSection). RowStatusCode: 1 active, 0 waiting for its workflow request, 2 deleted (kept for the audit; assumed).</summary>
    public partial class EmployeeDelegationRepositry
    {
        private const int Deleted = 2;

        /// <summary>Rows touched by the last Add/Edit/Delete; -1 after a failure.</summary>
        public int OperationResult { get; private set; }

        private string DelegationSelect =>
            "SELECT d.DelegationId, d.EmployeeId, d.DelegatorId, d.FromDate, d.ToDate, d.RowStatusCode, d.IsAddRequest, d.CreationDate, d.CreationDateHijri, " +
            NameColumn("e") + " AS EmployeeName, " + NameColumn("g") + " AS DelegationName " +
            "FROM Emp_Delegation d LEFT JOIN Employee e ON e.EmployeeCode = d.EmployeeId LEFT JOIN Employee g ON g.EmployeeCode = d.DelegatorId ";

        /// <summary>The delegations of the user's own employee or of the employees of the user's sections (deleted ones left out), a page.</summary>
        public PagingResult<EmpDelegationModel> GetAll(SerchEmpTrackModel search, PagingRequest paging)
        {
            var sections = search?.CurrentEmpSectionCode ?? new List<string>();
            var parameters = new DynamicParameters();
            parameters.Add("sections", sections);
            parameters.Add("employeeCode", search?.CurrentEmployeeCode);
            parameters.Add("deleted", Deleted);
            parameters.Add("skip", paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0);
            parameters.Add("take", paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue);
            string where = "WHERE ISNULL(d.RowStatusCode, 1) <> @deleted AND (d.EmployeeId = @employeeCode OR d.DelegatorId = @employeeCode" +
                (sections.Count > 0 ? " OR e.SectionCode IN @sections" : "") + ") ";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<EmpDelegationModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Emp_Delegation d LEFT JOIN Employee e ON e.EmployeeCode = d.EmployeeId " + where, parameters),
                    Items = connection.Query<EmpDelegationModel>(DelegationSelect + where + "ORDER BY d.DelegationId DESC OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        /// <summary>One delegation with its request types and sections (null when there is none).</summary>
        public EmpDelegationModel GetById(int delegationId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var delegation = connection.QueryFirstOrDefault<EmpDelegationModel>(DelegationSelect + "WHERE d.DelegationId = @delegationId", new { delegationId });
                if (delegation == null)
                    return null;
                delegation.Emp_DelegationDetail = connection.Query<EmpDelegationDetailModel>(
                    "SELECT DelegationId, DelegationTypeId FROM Emp_DelegationDetail WHERE DelegationId = @delegationId", new { delegationId }).ToList();
                delegation.Emp_DelegationSection = connection.Query<EmpDelegationSectionModel>(
                    "SELECT DelegationId, SectionCode FROM Emp_DelegationSection WHERE DelegationId = @delegationId", new { delegationId }).ToList();
                return delegation;
            }
        }

        /// <summary>The delegation as the audit log records it.</summary>
        public EmpDelegationModel GetDelegationForLog(int delegationId)
        {
            return GetById(delegationId);
        }

        /// <summary>The delegation with the names the notification mail shows.</summary>
        public EmpDelegationModel GetDetialById(int delegationId)
        {
            return GetById(delegationId);
        }

        /// <summary>The request types of the delegation, named in the user's language.</summary>
        public List<EmpDelegationDetailModel> GetDelegationRequestTypes(int delegationId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmpDelegationDetailModel>(
                    "SELECT dd.DelegationId, dd.DelegationTypeId, " + (LanguageId == Languages.Arabic ? "t.RequestTypeName" : "t.RequestTypeNameEn") + " AS RequestTypeName " +
                    "FROM Emp_DelegationDetail dd LEFT JOIN WF_RequestType t ON t.RequestTypeId = dd.DelegationTypeId WHERE dd.DelegationId = @delegationId",
                    new { delegationId }).ToList();
            }
        }

        /// <summary>Whether another live delegation of the same employee overlaps the period.</summary>
        public bool CheckDelegationFound(EmpDelegationModel delegation)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM Emp_Delegation WHERE EmployeeId = @EmployeeId AND ISNULL(RowStatusCode, 1) <> @deleted " +
                    "AND (@DelegationId IS NULL OR DelegationId <> @DelegationId) AND FromDate <= @ToDate AND ToDate >= @FromDate",
                    new { delegation.EmployeeId, delegation.DelegationId, delegation.FromDate, delegation.ToDate, deleted = Deleted }) > 0;
            }
        }

        /// <summary>Whether the delegation was made through a workflow request.</summary>
        public bool CheckIsAddRequest(int delegationId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<bool?>("SELECT IsAddRequest FROM Emp_Delegation WHERE DelegationId = @delegationId", new { delegationId }) ?? false;
        }

        /// <summary>Adds the delegation with its request types and sections; its new id.</summary>
        public int Add(EmpDelegationModel delegation)
        {
            return Save(delegation, true);
        }

        /// <summary>Stores the delegation and replaces its request types and sections.</summary>
        public void Edit(EmpDelegationModel delegation)
        {
            Save(delegation, false);
        }

        private int Save(EmpDelegationModel delegation, bool isAdd)
        {
            OperationResult = -1;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int id;
                    if (isAdd)
                        id = connection.ExecuteScalar<int>(
                            "INSERT INTO Emp_Delegation (EmployeeId, DelegatorId, FromDate, ToDate, RowStatusCode, IsAddRequest, CreationDate, CreationDateHijri) " +
                            "VALUES (@EmployeeId, @DelegatorId, @FromDate, @ToDate, @RowStatusCode, @IsAddRequest, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int);",
                            delegation, transaction);
                    else
                    {
                        id = delegation.DelegationId.GetValueOrDefault();
                        connection.Execute("UPDATE Emp_Delegation SET EmployeeId = @EmployeeId, DelegatorId = @DelegatorId, FromDate = @FromDate, ToDate = @ToDate, " +
                            "RowStatusCode = @RowStatusCode, IsAddRequest = @IsAddRequest WHERE DelegationId = @DelegationId", delegation, transaction);
                        connection.Execute("DELETE FROM Emp_DelegationDetail WHERE DelegationId = @id; DELETE FROM Emp_DelegationSection WHERE DelegationId = @id", new { id }, transaction);
                    }
                    foreach (var detail in delegation.Emp_DelegationDetail ?? new List<EmpDelegationDetailModel>())
                        connection.Execute("INSERT INTO Emp_DelegationDetail (DelegationId, DelegationTypeId) VALUES (@id, @DelegationTypeId)",
                            new { id, detail.DelegationTypeId }, transaction);
                    foreach (var section in delegation.Emp_DelegationSection ?? new List<EmpDelegationSectionModel>())
                        connection.Execute("INSERT INTO Emp_DelegationSection (DelegationId, SectionCode) VALUES (@id, @SectionCode)",
                            new { id, section.SectionCode }, transaction);
                    transaction.Commit();
                    OperationResult = 1;
                    return id;
                }
            }
        }

        /// <summary>Marks the delegation deleted (the row stays for the audit log).</summary>
        public void Delete(int delegationId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("UPDATE Emp_Delegation SET RowStatusCode = @deleted WHERE DelegationId = @delegationId",
                    new { delegationId, deleted = Deleted });
        }

        /// <summary>The active employees of the location one may delegate to, optionally filtered by name/code and division.</summary>
        public List<EmployeeModel> GetEmployeesDelegation(int? locationCode, string filter, string divisionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(
                    "SELECT e.EmployeeCode, e.English_Name, e.Arabic_Name, e.SectionCode FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "LEFT JOIN Department dp ON dp.DepartmentCode = s.DepartmentCode WHERE ISNULL(e.Status, 1) = 1 AND (@locationCode IS NULL OR e.LocationCode = @locationCode) " +
                    "AND (@filter = '' OR CAST(e.EmployeeCode AS nvarchar(20)) LIKE @like OR e.English_Name LIKE @like OR e.Arabic_Name LIKE @like) " +
                    "AND (@divisionCode = '' OR dp.DivisionCode = @divisionCode) ORDER BY e.EmployeeCode",
                    new { locationCode, filter = filter ?? "", like = "%" + (filter ?? "") + "%", divisionCode = divisionCode ?? "" }).ToList();
            }
        }

        /// <summary>The employee (of the location) a delegation names, as a one-item list for the drop-down.</summary>
        public List<EmployeeModel> GetEmployeeDelegation(int? locationCode, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(
                    "SELECT e.EmployeeCode, e.English_Name, e.Arabic_Name, e.SectionCode FROM Employee e WHERE e.EmployeeCode = @employeeCode " +
                    "AND (@locationCode IS NULL OR e.LocationCode = @locationCode)", new { locationCode, employeeCode }).ToList();
            }
        }
    }
}
