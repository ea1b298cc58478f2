using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;
using SSTArchitectureBase.Paging;

namespace BLL.Personal
{
    /// <summary>
    /// The employee groups (EmployeeGroup) and their employees (Employee_EmployeeGroup), read and written with Dapper.
    /// OperationResult: the rows written; -2 when another group already has the name.
    /// </summary>
    public partial class EmployeeGroupRepositry : BaseRepository
    {
        private static readonly string[] SortColumns = { "EmployeeGroupCode", "Name", "Arabic_Name" };

        public EmployeeGroupRepositry(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT EmployeeGroupCode, Name, Arabic_Name, CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM EmployeeGroup ";

        /// <summary>A page of the groups, those whose code or name holds the quick-search text when it is a quick search.</summary>
        public PagingResult<EmployeeGroupModel> GetAllEmployeeGroup(EmployeeSearch search, PagingRequest paging)
        {
            string text = (search?.SrchQuickSearch ?? string.Empty).Trim();
            bool quick = search != null && search.IsQuickSearch && text.Length > 0;
            string where = quick ? "WHERE CAST(EmployeeGroupCode AS nvarchar(20)) LIKE @like OR Name LIKE @like OR Arabic_Name LIKE @like " : "";
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "EmployeeGroupCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { like = "%" + text + "%", skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<EmployeeGroupModel>
                {
                    Items = connection.Query<EmployeeGroupModel>(Select + where + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM EmployeeGroup " + where, parameters)
                };
            }
        }

        public EmployeeGroupModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeGroupModel>(Select + "WHERE EmployeeGroupCode = @id", new { id });
            }
        }

        private bool NameTaken(SqlConnection connection, EmployeeGroupModel model) =>
            connection.ExecuteScalar<int>("SELECT COUNT(*) FROM EmployeeGroup WHERE (Name = @Name OR Arabic_Name = @Arabic_Name) AND (@EmployeeGroupCode IS NULL OR EmployeeGroupCode <> @EmployeeGroupCode)", model) > 0;

        /// <summary>Adds the group and gives its new code (null when the name is taken).</summary>
        public int? Add(EmployeeGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (NameTaken(connection, model))
                {
                    OperationResult = -2;
                    return null;
                }
                int code = connection.ExecuteScalar<int>("INSERT INTO EmployeeGroup (Name, Arabic_Name, CreatedBy, CreationDate) " +
                    "VALUES (@Name, @Arabic_Name, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(EmployeeGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (NameTaken(connection, model))
                {
                    OperationResult = -2;
                    return;
                }
                OperationResult = connection.Execute("UPDATE EmployeeGroup SET Name = @Name, Arabic_Name = @Arabic_Name, ModifiedBy = @ModifiedBy, " +
                    "ModificationDate = @ModificationDate WHERE EmployeeGroupCode = @EmployeeGroupCode", model);
            }
        }

        /// <summary>Removes the group and its employees' membership.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM Employee_EmployeeGroup WHERE EmployeeGroupCode = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM EmployeeGroup WHERE EmployeeGroupCode = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>The employees of the group.</summary>
        public List<Employee_EmployeeGroupModel> GetEmployees(int? employeeGroupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<Employee_EmployeeGroupModel>("SELECT g.EmployeeGroupCode, g.EmployeeCode, e." +
                    (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName FROM Employee_EmployeeGroup g " +
                    "INNER JOIN Employee e ON e.EmployeeCode = g.EmployeeCode WHERE g.EmployeeGroupCode = @employeeGroupCode ORDER BY g.EmployeeCode",
                    new { employeeGroupCode }).ToList();
            }
        }

        /// <summary>Makes the employees listed the whole membership of their group(s); true when rows were written.</summary>
        public bool SaveEmployeesGroup(List<Employee_EmployeeGroupModel> employees)
        {
            employees = employees ?? new List<Employee_EmployeeGroupModel>();
            var groups = employees.Select(e => e.EmployeeGroupCode).Distinct().ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    if (groups.Count > 0)
                        connection.Execute("DELETE FROM Employee_EmployeeGroup WHERE EmployeeGroupCode IN @groups", new { groups }, transaction);
                    OperationResult = connection.Execute("INSERT INTO Employee_EmployeeGroup (EmployeeGroupCode, EmployeeCode) VALUES (@EmployeeGroupCode, @EmployeeCode)",
                        employees, transaction);
                    transaction.Commit();
                }
            }
            return OperationResult > 0;
        }
    }
}
