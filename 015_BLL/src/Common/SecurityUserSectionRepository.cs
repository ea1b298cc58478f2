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
    /// The sections and employees given to each user at each location (tables SecurityUserSection and
    /// SecurityUserEmployee, read with Section, Department and Employee) on SQL Server, with Dapper.
    /// </summary>
    public partial class SecurityUserSectionRepository : BaseRepository
    {
        public SecurityUserSectionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn(string alias)
        {
            return alias + (LanguageId == Languages.Arabic ? ".Arabic_Name" : ".Name");
        }

        private static string SectionText(SecurityUserSectionModel section, DropDownTextKinds textKind)
        {
            return textKind == DropDownTextKinds.TextWithCode ? section.SectionCode + " - " + section.SectionName : section.SectionName;
        }

        /// <summary>
        /// The sections given to the user at the location, optionally those whose name or code holds the filter,
        /// of one division and of one department; Text is the name, or code and name for TextWithCode.
        /// </summary>
        public List<SecurityUserSectionModel> GetSectionsByUser(int userCode, int? locationCode, DropDownTextKinds textKind = DropDownTextKinds.None,
            string filter = null, string divisionCode = "", string departmentCode = "")
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sections = connection.Query<SecurityUserSectionModel>(
                    "SELECT us.SecurityUserCode, s.SectionCode, " + NameColumn("s") + " AS SectionName, s.DepartmentCode, d.DivisionCode, us.LocationCode, s.Status, CAST(1 AS bit) AS IsSelected " +
                    "FROM SecurityUserSection us JOIN Section s ON s.SectionCode = us.SectionCode LEFT JOIN Department d ON d.DepartmentCode = s.DepartmentCode " +
                    "WHERE us.SecurityUserCode = @userCode AND us.LocationCode = @locationCode " +
                    "AND (@filter IS NULL OR s.SectionCode LIKE @like OR " + NameColumn("s") + " LIKE @like) " +
                    "AND (ISNULL(@divisionCode, '') = '' OR d.DivisionCode = @divisionCode) AND (ISNULL(@departmentCode, '') = '' OR s.DepartmentCode = @departmentCode) " +
                    "ORDER BY s.SectionCode",
                    new { userCode, locationCode, filter, like = "%" + filter + "%", divisionCode, departmentCode }).ToList();
                sections.ForEach(p => p.Text = SectionText(p, textKind));
                return sections;
            }
        }

        /// <summary>
        /// The codes of the sections given to the user at the location.
        /// </summary>
        public List<string> GetUserSections(int userCode, byte locationCode)
        {
            return GetSectionsByUser(userCode, locationCode).Select(p => p.SectionCode).ToList();
        }

        /// <summary>
        /// The employees given to the user at the location; Text of EmployeeNameId is the name and the employee number.
        /// </summary>
        public List<SecurityUserEmployeeModel> GetEmployeesByUser(int userCode, int? locationCode, DropDownTextKinds textKind = DropDownTextKinds.None)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employees = connection.Query<SecurityUserEmployeeModel>(
                    "SELECT ue.SecurityUserCode, e.EmployeeCode, e.EmployeeCode AS EmpCode, " + NameColumn("e").Replace(".Name", ".English_Name") + " AS EmployeeName, e.SectionCode, ue.LocationCode, ue.FullOption, CAST(1 AS bit) AS IsSelected " +
                    "FROM SecurityUserEmployee ue JOIN Employee e ON e.EmployeeCode = ue.EmployeeCode " +
                    "WHERE ue.SecurityUserCode = @userCode AND ue.LocationCode = @locationCode ORDER BY e.EmployeeCode",
                    new { userCode, locationCode }).ToList();
                if (textKind == DropDownTextKinds.EmployeeNameId)
                    employees.ForEach(p => p.EmployeeName = p.EmployeeName + " - " + p.EmpCode);
                return employees;
            }
        }

        /// <summary>
        /// The codes of the employees over whom the user has every right at the location.
        /// </summary>
        public List<int> GetUserEmployeesFullOption(int userCode, int? locationCode)
        {
            return GetEmployeesByUser(userCode, locationCode).Where(p => p.FullOption).Select(p => p.EmployeeCode).ToList();
        }

        /// <summary>
        /// The departments that hold the sections.
        /// </summary>
        public List<string> GetDepartmentsByUserSections(List<string> sectionCodes)
        {
            if (sectionCodes == null || sectionCodes.Count == 0) return new List<string>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT DISTINCT DepartmentCode FROM Section WHERE SectionCode IN @sectionCodes AND DepartmentCode IS NOT NULL",
                    new { sectionCodes }).ToList();
            }
        }

        /// <summary>
        /// The divisions that hold the departments.
        /// </summary>
        public List<string> GetDivisionsByUserDepartments(List<string> departmentCodes)
        {
            if (departmentCodes == null || departmentCodes.Count == 0) return new List<string>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT DISTINCT DivisionCode FROM Department WHERE DepartmentCode IN @departmentCodes AND DivisionCode IS NOT NULL",
                    new { departmentCodes }).ToList();
            }
        }

        /// <summary>
        /// The sections of the location, of the divisions and status when given, and only those of
        /// userSections when that list is not empty; IsSelected marks the ones given to the user userId.
        /// </summary>
        public List<SecurityUserSectionModel> GetSecurityUserSections(byte locationCode, int? userId, List<string> divisionCodes, List<string> userSections,
            int? sectionStatus, int currentUserCode)
        {
            bool anyDivision = divisionCodes == null || divisionCodes.Count == 0;
            bool anySection = userSections == null || userSections.Count == 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserSectionModel>(
                    "SELECT @userId AS SecurityUserCode, s.SectionCode, " + NameColumn("s") + " AS SectionName, s.SectionCode + ' - ' + " + NameColumn("s") + " AS Text, " +
                    "s.DepartmentCode, d.DivisionCode, s.LocationCode, s.Status, " +
                    "CAST(CASE WHEN us.SectionCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM Section s LEFT JOIN Department d ON d.DepartmentCode = s.DepartmentCode " +
                    "LEFT JOIN SecurityUserSection us ON us.SectionCode = s.SectionCode AND us.LocationCode = @locationCode AND us.SecurityUserCode = @userId " +
                    "WHERE s.LocationCode = @locationCode AND (@anyDivision = 1 OR d.DivisionCode IN @divisionCodes) " +
                    "AND (@anySection = 1 OR s.SectionCode IN @userSections) AND (@sectionStatus IS NULL OR s.Status = @sectionStatus) ORDER BY s.SectionCode",
                    new
                    {
                        userId, locationCode, anyDivision, anySection, sectionStatus,
                        divisionCodes = anyDivision ? new List<string> { string.Empty } : divisionCodes,
                        userSections = anySection ? new List<string> { string.Empty } : userSections
                    }).ToList();
            }
        }

        /// <summary>
        /// The employees of the sections at the location; IsSelected and FullOption as given to the user userId.
        /// The list is the same for every country and user kind.
        /// </summary>
        public List<SecurityUserEmployeeModel> GetSecurityUserEmployees(byte locationCode, int? userId, List<string> sections, string currentCountry, bool isDALTATO)
        {
            if (sections == null || sections.Count == 0) return new List<SecurityUserEmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserEmployeeModel>(
                    "SELECT @userId AS SecurityUserCode, e.EmployeeCode, e.EmployeeCode AS EmpCode, " + NameColumn("e").Replace(".Name", ".English_Name") + " AS EmployeeName, e.SectionCode, @locationCode AS LocationCode, " +
                    "ISNULL(ue.FullOption, 0) AS FullOption, CAST(CASE WHEN ue.EmployeeCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM Employee e LEFT JOIN SecurityUserEmployee ue ON ue.EmployeeCode = e.EmployeeCode AND ue.LocationCode = @locationCode AND ue.SecurityUserCode = @userId " +
                    "WHERE e.SectionCode IN @sections ORDER BY e.EmployeeCode",
                    new { userId, locationCode, sections }).ToList();
            }
        }

        public List<SecurityUserSectionModel> GetSecurityUserSectionsByUser(byte locationCode, int userCode)
        {
            return GetSectionsByUser(userCode, locationCode);
        }

        public List<SecurityUserEmployeeModel> GetSecurityUserEmployeesByUser(byte locationCode, int userCode)
        {
            return GetEmployeesByUser(userCode, locationCode);
        }

        /// <summary>
        /// Replaces, in one transaction, the user's sections at the location within the divisions shown (all
        /// divisions when none is given) by the selected ones, and the user's employees of those sections by the
        /// selected employees. OperationResult is the count of rows written.
        /// </summary>
        public void SaveUserSections(List<SecurityUserSectionModel> userSectionsList, int userCode, byte locationCode, List<SecurityUserEmployeeModel> userEmployeesList,
            List<string> divisionCodes, string currentCountry, bool isDALTATO)
        {
            bool anyDivision = divisionCodes == null || divisionCodes.Count == 0;
            var divisions = anyDivision ? new List<string> { string.Empty } : divisionCodes;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    const string shownSections = "SELECT s.SectionCode FROM Section s LEFT JOIN Department d ON d.DepartmentCode = s.DepartmentCode " +
                        "WHERE s.LocationCode = @locationCode AND (@anyDivision = 1 OR d.DivisionCode IN @divisions)";
                    int written = connection.Execute(
                        "DELETE FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode AND LocationCode = @locationCode " +
                        "AND EmployeeCode IN (SELECT EmployeeCode FROM Employee WHERE SectionCode IN (" + shownSections + "))",
                        new { userCode, locationCode, anyDivision, divisions }, transaction);
                    written += connection.Execute(
                        "DELETE FROM SecurityUserSection WHERE SecurityUserCode = @userCode AND LocationCode = @locationCode AND SectionCode IN (" + shownSections + ")",
                        new { userCode, locationCode, anyDivision, divisions }, transaction);

                    foreach (var section in (userSectionsList ?? new List<SecurityUserSectionModel>()).Where(p => p.IsSelected))
                    {
                        written += connection.Execute("INSERT INTO SecurityUserSection (SecurityUserCode, SectionCode, LocationCode) VALUES (@userCode, @SectionCode, @locationCode)",
                            new { userCode, section.SectionCode, locationCode }, transaction);
                    }

                    foreach (var employee in (userEmployeesList ?? new List<SecurityUserEmployeeModel>()).Where(p => p.IsSelected))
                    {
                        written += connection.Execute(
                            "INSERT INTO SecurityUserEmployee (SecurityUserCode, EmployeeCode, LocationCode, FullOption) VALUES (@userCode, @EmployeeCode, @locationCode, @FullOption)",
                            new { userCode, employee.EmployeeCode, locationCode, employee.FullOption }, transaction);
                    }

                    transaction.Commit();
                    OperationResult = written;
                }
            }
        }
    }
}
