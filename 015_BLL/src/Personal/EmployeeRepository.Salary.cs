using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employee's salary items (table EmployeeBasis, by band of table Basis).</summary>
    public partial class EmployeeRepository
    {
        /// <summary>The items of the employee's salary, by band, named in the repository's language.</summary>
        public List<SalaryItemModel> GetEmployeeSalaryDetails(int? employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SalaryItemModel>(
                    "SELECT s.BandCode, " + (LanguageId == Languages.Arabic ? "b.Arabic_Name" : "b.Name") + " AS BandName, s.ItemValue " +
                    "FROM EmployeeBasis s INNER JOIN Basis b ON b.BandCode = s.BandCode WHERE s.EmployeeCode = @employeeCode ORDER BY s.BandCode",
                    new { employeeCode }).ToList();
            }
        }

        /// <summary>The basic salary with the allowances: the sum of the employee's items whose bands enter the calculations (Basis.SystemEffect).</summary>
        public double GetEmployeeBasicSalary(int? employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<double?>(
                    "SELECT SUM(s.ItemValue) FROM EmployeeBasis s INNER JOIN Basis b ON b.BandCode = s.BandCode WHERE s.EmployeeCode = @employeeCode AND ISNULL(b.SystemEffect, 0) = 1",
                    new { employeeCode }) ?? 0;
            }
        }
    }
}
