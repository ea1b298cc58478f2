using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The employee members the areas share: the receiver of a workflow step by user type, the employee's unit
    /// and cost-center codes, and the lists of a location, department or section.
    /// </summary>
    public partial class EmployeeRepository
    {
        /// <summary>Codes of the user types (table WF_UserType) that stand for a place in the organisation.</summary>
        private const int UserTypeEmployee = 1, UserTypeDirectManager = 2, UserTypeSectionManager = 3,
            UserTypeDepartmentManager = 4, UserTypeDivisionManager = 5, UserTypeLocationManager = 6, UserTypeUser = 15;

        /// <summary>
        /// The employee who takes a workflow step. With a userId: the employee of that user (or the user itself
        /// when the user is no employee), whatever the user type. Otherwise by the user type, relative to
        /// employee employeeCode: the employee; the direct manager; the manager of the section, department,
        /// division or location (sectionCode / departmentCode, when given, stand for the employee's own, as for
        /// a request whose employee is not hired yet); for any other type, the first active user of the
        /// employee's location whose security group carries the type. Null when nobody fills the step.
        /// </summary>
        public EmployeeModel GetEmployeeByUserType(int? employeeCode = 0, int? userType = null, int? userId = null, string sectionCode = "", string departmentCode = "")
        {
            if (userId.HasValue)
                return GetByUserCode(userId.Value);

            int code = employeeCode ?? 0;
            var employee = code > 0 ? GetById(code) : null;
            string section = string.IsNullOrEmpty(sectionCode) ? employee?.SectionCode : sectionCode;
            string department = !string.IsNullOrEmpty(departmentCode) ? departmentCode : string.IsNullOrEmpty(sectionCode) ? employee?.DepartmentCode : null;

            using (var connection = new SqlConnection(ConnectionString))
            {
                int? receiver;
                switch (userType ?? UserTypeEmployee)
                {
                    case UserTypeEmployee:
                        return employee;
                    case UserTypeDirectManager:
                        receiver = employee?.DirectManger;
                        break;
                    case UserTypeSectionManager:
                        receiver = connection.QueryFirstOrDefault<int?>("SELECT ManagerCode FROM Section WHERE SectionCode = @section", new { section });
                        break;
                    case UserTypeDepartmentManager:
                        if (string.IsNullOrEmpty(department))
                            department = connection.QueryFirstOrDefault<string>("SELECT DepartmentCode FROM Section WHERE SectionCode = @section", new { section });
                        receiver = connection.QueryFirstOrDefault<int?>("SELECT ManagerCode FROM Department WHERE DepartmentCode = @department", new { department });
                        break;
                    case UserTypeDivisionManager:
                        receiver = connection.QueryFirstOrDefault<int?>(
                            "SELECT v.ManagerCode FROM Division v WHERE v.DivisionCode = COALESCE(@division, (SELECT d.DivisionCode FROM Department d WHERE d.DepartmentCode = " +
                            "COALESCE(@department, (SELECT s.DepartmentCode FROM Section s WHERE s.SectionCode = @section))))",
                            new { division = string.IsNullOrEmpty(sectionCode) && string.IsNullOrEmpty(departmentCode) ? employee?.DivisionCode : null, department = string.IsNullOrEmpty(department) ? null : department, section });
                        break;
                    case UserTypeLocationManager:
                        receiver = connection.QueryFirstOrDefault<int?>("SELECT ManagerCode FROM Location WHERE LocationCode = @location", new { location = employee?.LocationCode });
                        break;
                    case UserTypeUser:
                        return null;
                    default:
                        var user = connection.QueryFirstOrDefault<int?>(
                            "SELECT TOP 1 u.SecurityUserCode FROM SecurityUser u INNER JOIN SecurityGroup g ON g.SecurityGroupCode = u.SecurityGroupCode " +
                            "WHERE g.UserTypeCode = @userType AND u.IsActive = 1 AND (@location IS NULL OR u.LocationCode = @location) ORDER BY u.SecurityUserCode",
                            new { userType, location = employee?.LocationCode });
                        return user.HasValue ? GetByUserCode(user.Value) : null;
                }
                return receiver.HasValue ? GetById(receiver.Value) : null;
            }
        }

        /// <summary>The employee of user userCode; a user who is no employee comes back with its own name and address.</summary>
        private EmployeeModel GetByUserCode(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employee = connection.QueryFirstOrDefault<EmployeeModel>(Select + "WHERE u.SecurityUserCode = @userCode", new { userCode });
                return employee ?? connection.QueryFirstOrDefault<EmployeeModel>(
                    "SELECT ISNULL(EmployeeCode, 0) AS EmployeeCode, Name AS English_Name, Arabic_Name, " + (LanguageId == Models.Base.Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS Name, Email AS EMail, LocationCode, SecurityUserCode AS UserId, UserName, UserImage FROM SecurityUser WHERE SecurityUserCode = @userCode", new { userCode });
            }
        }

        /// <summary>The employee with the names of the units and position.</summary>
        public EmployeeModel GetDetails(int employeeCode)
        {
            return GetById(employeeCode);
        }

        /// <summary>The employee with the section, department and division above it.</summary>
        public EmployeeModel GetHirarchyEmployeeInfo(int employeeCode)
        {
            return GetById(employeeCode);
        }

        public List<EmployeeModel> GetEmployeesByEmpCodesList(List<int> employeeCodes)
        {
            return GetByIdz(employeeCodes);
        }

        /// <summary>The code of the employee's cost center, or null.</summary>
        public string GetEmployeeCostCenter(int employeeCode)
        {
            return GetColumn("CostCenterCode", employeeCode);
        }

        public string GetEmployeeSectionCode(int employeeCode)
        {
            return GetColumn("SectionCode", employeeCode);
        }

        public string GetSectionCodeEmpCode(int employeeCode)
        {
            return GetColumn("SectionCode", employeeCode);
        }

        public string GetDepartmentCodeEmpCode(int employeeCode)
        {
            return GetColumn("DepartmentCode", employeeCode);
        }

        private string GetColumn(string column, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<string>("SELECT CAST(" + column + " AS nvarchar(50)) FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        /// <summary>Every employee, by code.</summary>
        public List<EmployeeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "ORDER BY e.EmployeeCode").ToList();
            }
        }

        /// <summary>The active employees of a location (every location when null); the country code does not change the list.</summary>
        public List<EmployeeModel> GetEmployeesByLocation(int? locationCode = null, string CurrentCountry = null)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode)", new { locationCode });
        }

        /// <summary>The active employees of a location whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetEmployeesByFilter(int? locationCode, string country, string filter)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND (@filter = '' OR CAST(e.EmployeeCode AS nvarchar(20)) LIKE @like OR e.English_Name LIKE @like OR e.Arabic_Name LIKE @like)",
                new { locationCode, filter = (filter ?? string.Empty).Trim(), like = "%" + (filter ?? string.Empty).Trim() + "%" });
        }

        /// <summary>The active employees of a department in a location.</summary>
        public List<EmployeeModel> GetEmployeesByDepartmentCode(int? locationCode, string departmentCode)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND e.DepartmentCode = @departmentCode", new { locationCode, departmentCode });
        }

        /// <summary>The active employees of a section in a location.</summary>
        public List<EmployeeModel> GetEmployeesBySection(int? locationCode, string sectionCode)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND e.SectionCode = @sectionCode", new { locationCode, sectionCode });
        }

        /// <summary>The code the next employee gets: one above the highest employee code.</summary>
        public int GetNextEmployeeCode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            }
        }

        private List<EmployeeModel> GetActive(string where, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE e.Active = 1 AND " + where + " ORDER BY e.EmployeeCode", parameters).ToList();
            }
        }
    }
}
