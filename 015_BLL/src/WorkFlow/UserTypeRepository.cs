using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The user types of the workflow steps (table WF_UserType: UserTypeId, Name, Arabic_Name, HaveEmployee), as the user types
    /// screen edits them. The screen picks the code of a new type (GetMaxCode + 1, from 51 up). Partial.
    /// </summary>
    public partial class UserTypeRepository : BaseRepository, IDisposable
    {
        private const string Select = "SELECT UserTypeId AS UserTypeCode, Name, Arabic_Name, ISNULL(HaveEmployee, 0) AS HaveEmployee FROM WF_UserType ";

        public UserTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<UserTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTypeModel>(Select + "ORDER BY UserTypeId").ToList();
            }
        }

        public UserTypeModel GetById(int userTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<UserTypeModel>(Select + "WHERE UserTypeId = @userTypeCode", new { userTypeCode });
            }
        }

        /// <summary>The highest code in use (0 for none).</summary>
        public int GetMaxCode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT MAX(UserTypeId) FROM WF_UserType") ?? 0;
            }
        }

        /// <summary>Inserts the type under its UserTypeCode and gives that code back; OperationResult is the rows written.</summary>
        public int Add(UserTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("INSERT INTO WF_UserType (UserTypeId, Name, Arabic_Name, HaveEmployee) VALUES (@UserTypeCode, @Name, @Arabic_Name, @HaveEmployee)", model);
                return model.UserTypeCode.GetValueOrDefault();
            }
        }

        /// <summary>OperationResult is the rows changed.</summary>
        public void Edit(UserTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_UserType SET Name = @Name, Arabic_Name = @Arabic_Name, HaveEmployee = @HaveEmployee WHERE UserTypeId = @UserTypeCode", model);
            }
        }

        /// <summary>OperationResult is the rows deleted (0 for no such type).</summary>
        public void Delete(int userTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM WF_UserType WHERE UserTypeId = @userTypeCode", new { userTypeCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
