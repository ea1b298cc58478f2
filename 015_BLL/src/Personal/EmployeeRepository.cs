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
    /// <summary>
    /// The employees (table Employee, with its Position, Section, Department, Division, Location and Level and
    /// the employee's SecurityUser), read with Dapper. The class is partial: an area that needs more of it adds
    /// its own part.
    /// </summary>
    public partial class EmployeeRepository : BaseRepository, IDisposable
    {
        public EmployeeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT e.EmployeeCode, e.English_Name, e.Arabic_Name, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS Name, " +
            "e.EMail, e.Mobile, e.Sex, e.Active, e.EmployeeType, e.BirthDate, e.HiringDate, e.HiringDateHijri, e.ContractExpireDate, e.ResidenceNumber, " +
            "e.LevelCode, " + (LanguageId == Languages.Arabic ? "l.Arabic_Name" : "l.Name") + " AS LevelName, " +
            "e.PositionCode, p.Name AS PositionName, p.Arabic_Name AS PositionNameAr, " +
            "e.SectionCode, s.Name AS SectionName, s.Arabic_Name AS SectionNameAr, " +
            "e.DepartmentCode, d.Name AS DepartmentName, d.Arabic_Name AS DepartmentNameAr, " +
            "e.DivisionCode, " + (LanguageId == Languages.Arabic ? "v.Arabic_Name" : "v.Name") + " AS DivisionName, " +
            "e.LocationCode, " + (LanguageId == Languages.Arabic ? "o.Arabic_Name" : "o.Name") + " AS LocationName, " +
            "e.DirectManger, m.English_Name AS DirectManagerName, m.Arabic_Name AS DirectManagerNameAr, e.CostCenterCode, e.CurrencyCode, e.AttendWorkingHours, e.TotalSalary, " +
            "u.SecurityUserCode AS UserId, u.UserName, u.UserImage " +
            "FROM Employee e " +
            "LEFT JOIN Level l ON l.LevelCode = e.LevelCode " +
            "LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
            "LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
            "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
            "LEFT JOIN Division v ON v.DivisionCode = e.DivisionCode " +
            "LEFT JOIN Location o ON o.LocationCode = e.LocationCode " +
            "LEFT JOIN Employee m ON m.EmployeeCode = e.DirectManger " +
            "LEFT JOIN SecurityUser u ON u.EmployeeCode = e.EmployeeCode ";

        public EmployeeModel GetById(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeModel>(Select + "WHERE e.EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        public List<EmployeeModel> GetByIdz(List<int> employeeCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE e.EmployeeCode IN @employeeCodes", new { employeeCodes }).ToList();
            }
        }

        /// <summary>The employee with the names, unit and user that an e-mail about the employee fills in.</summary>
        public EmployeeModel GetEmpInfoForEmailTemplate(int employeeCode)
        {
            var employee = GetById(employeeCode);
            if (employee != null && !string.IsNullOrEmpty(employee.EMail))
                employee.ToMailingList.Add(employee.EMail);
            return employee;
        }

        public EmployeeModel GetEmployeeInfo(int employeeCode)
        {
            return GetById(employeeCode);
        }

        public EmployeeModel GetEmpMiniInfo(int employeeCode)
        {
            return GetById(employeeCode);
        }

        public EmployeeModel GetEmployeeName(int employeeCode)
        {
            return GetById(employeeCode);
        }

        /// <summary>The code of the employee's user, or null when the employee has none.</summary>
        public int? GetUserIdByEmployeeCode(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<int?>("SELECT SecurityUserCode FROM SecurityUser WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        /// <summary>The code of the user's employee, 0 when the user is no employee.</summary>
        public int GetEmployeeCodeByUserId(int userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<int?>("SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userId", new { userId }) ?? 0;
            }
        }

        public void Dispose()
        {
        }
    }
}
