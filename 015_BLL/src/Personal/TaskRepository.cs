using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The tasks given to the employees (table EmployeeTask, by category of table CategoryTask), read with Dapper.</summary>
    public class TaskRepository : BaseRepository, IDisposable
    {
        public TaskRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The categories of the employee's tasks that start in the dates, with the number of tasks in each.</summary>
        public List<CategoryTaskModel> GetCategoryTask(int employeeCode, DateTime fromDate, DateTime toDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CategoryTaskModel>("SELECT c.CategoryTaskCode, " + (LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name") + " AS Name, COUNT(t.TaskCode) AS TaskCount " +
                    "FROM CategoryTask c INNER JOIN EmployeeTask t ON t.CategoryTaskCode = c.CategoryTaskCode WHERE t.EmployeeCode = @employeeCode AND t.StartDate BETWEEN @fromDate AND @toDate " +
                    "GROUP BY c.CategoryTaskCode, c.Name, c.Arabic_Name ORDER BY 2", new { employeeCode, fromDate, toDate }).ToList();
            }
        }

        /// <summary>The employee's tasks of a category in the dates; sortType 1 latest first, else earliest first.</summary>
        public List<TaskModel> GetEmployeeCategoryTask(int employeeCode, DateTime fromDate, DateTime toDate, int categoryTaskCode, byte sortType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TaskModel>("SELECT TaskCode, EmployeeCode, CategoryTaskCode, Title, Description, StartDate, EndDate, Status FROM EmployeeTask " +
                    "WHERE EmployeeCode = @employeeCode AND CategoryTaskCode = @categoryTaskCode AND StartDate BETWEEN @fromDate AND @toDate ORDER BY StartDate" + (sortType == 1 ? " DESC" : ""),
                    new { employeeCode, fromDate, toDate, categoryTaskCode }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
