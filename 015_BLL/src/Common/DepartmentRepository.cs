using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The departments (table Department), read with Dapper. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class DepartmentRepository : BaseRepository, IDisposable
    {
        public DepartmentRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT DepartmentCode, Name, Arabic_Name, DivisionCode, ManagerCode FROM Department ";

        public List<DepartmentModel> GetAllDepartments()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<DepartmentModel>(Select + "ORDER BY DepartmentCode").ToList();
            }
        }

        public DepartmentModel GetDepartmentByCode(string departmentCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<DepartmentModel>(Select + "WHERE DepartmentCode = @departmentCode", new { departmentCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
