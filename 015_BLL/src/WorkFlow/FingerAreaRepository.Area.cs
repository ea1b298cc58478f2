using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The finger area screen: the areas (table FingerArea) with their corners (FingerAreaPoint), projects
    /// (FingerAreaProjectDetail) and employees (FingerAreaEmployee). OperationResult: the area's code or the rows written;
    /// -1 when an area has fewer than 3 corners.</summary>
    public partial class FingerAreaRepository
    {
        /// <summary>The visible areas, those whose name or area code holds the quick search text.</summary>
        public List<FingerAreaModel> GetAll(FingerAreaProjectsSerchModel searchModel)
        {
            var text = string.IsNullOrWhiteSpace(searchModel?.SrchQuickSearch) ? null : searchModel.SrchQuickSearch.Trim();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<FingerAreaModel>(SelectArea + "WHERE IsVisible = 1 AND (@code IS NULL OR FingerAreaCode = @code) " +
                    "AND (@text IS NULL OR Name LIKE '%' + @text + '%' OR Arabic_Name LIKE '%' + @text + '%' OR AreaCode LIKE '%' + @text + '%') ORDER BY SerialNo, FingerAreaCode",
                    new { code = searchModel?.FingerAreaCode, text }).ToList();
            }
        }

        public List<int> GetEmployeesIdZInAreaByFingerAreaId(int fingerAreaCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<int>("SELECT EmployeeCode FROM FingerAreaEmployee WHERE FingerAreaCode = @fingerAreaCode ORDER BY EmployeeCode", new { fingerAreaCode }).ToList();
        }

        public int Add(FingerAreaModel area)
        {
            AddList(new List<FingerAreaModel> { area });
            return area.FingerAreaCode.GetValueOrDefault();
        }

        /// <summary>Adds the areas with their corners and projects, all or none.</summary>
        public void AddList(List<FingerAreaModel> areas)
        {
            if (areas.Any(a => a.FingerAreaPoints == null || a.FingerAreaPoints.Count < 3))
            {
                OperationResult = -1;
                return;
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var area in areas)
                    {
                        area.FingerAreaCode = connection.ExecuteScalar<int>("INSERT INTO FingerArea (Name, Arabic_Name, FingerAreaRegionCode, SerialNo, AreaCode, ShortName, CostCenter, " +
                            "IsVisible, CreatedBy, CreationDate) VALUES (@Name, @Arabic_Name, @FingerAreaRegionCode, @SerialNo, @AreaCode, @ShortName, @CostCenter, @IsVisible, " +
                            "@CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", area, transaction);
                        SaveDetails(connection, transaction, area);
                    }
                    transaction.Commit();
                }
            }
            OperationResult = areas.Count == 1 ? areas[0].FingerAreaCode.GetValueOrDefault() : areas.Count;
        }

        public void Edit(FingerAreaModel area)
        {
            if (area.FingerAreaPoints == null || area.FingerAreaPoints.Count < 3)
            {
                OperationResult = -1;
                return;
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute("UPDATE FingerArea SET Name = @Name, Arabic_Name = @Arabic_Name, FingerAreaRegionCode = @FingerAreaRegionCode, " +
                        "SerialNo = @SerialNo, AreaCode = @AreaCode, ShortName = @ShortName, CostCenter = @CostCenter, ModifiedBy = @ModifiedBy, " +
                        "ModificationDate = @ModificationDate WHERE FingerAreaCode = @FingerAreaCode", area, transaction) > 0 ? area.FingerAreaCode.GetValueOrDefault() : -2;
                    connection.Execute("DELETE FROM FingerAreaPoint WHERE FingerAreaCode = @FingerAreaCode; DELETE FROM FingerAreaProjectDetail WHERE FingerAreaCode = @FingerAreaCode",
                        new { area.FingerAreaCode }, transaction);
                    SaveDetails(connection, transaction, area);
                    if (area.ListAreaEmployees != null && area.ListAreaEmployees.Count > 0)
                        SaveEmployees(connection, transaction, area.ListAreaEmployees.Select(e => new FingerAreaEmployeeModel { EmployeeCode = e, FingerAreaCode = area.FingerAreaCode.Value }));
                    transaction.Commit();
                }
            }
        }

        private static void SaveDetails(IDbConnection connection, IDbTransaction transaction, FingerAreaModel area)
        {
            connection.Execute("INSERT INTO FingerAreaPoint (FingerAreaCode, Longitude, Latitude) VALUES (@FingerAreaCode, @Longitude, @Latitude)",
                area.FingerAreaPoints.Select(p => new { area.FingerAreaCode, p.Longitude, p.Latitude }), transaction);
            if (area.FingerAreaProjectDetails != null)
                connection.Execute("INSERT INTO FingerAreaProjectDetail (FingerAreaCode, FingerAreaProjectsCode) VALUES (@FingerAreaCode, @FingerAreaProjectsCode)",
                    area.FingerAreaProjectDetails.Where(d => d.FingerAreaProjectsCode != null).Select(d => new { area.FingerAreaCode, d.FingerAreaProjectsCode }), transaction);
        }

        /// <summary>Deletes the area with its corners, projects and employees; OperationResult the areas deleted.</summary>
        public void Delete(int fingerAreaCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM FingerAreaPoint WHERE FingerAreaCode = @fingerAreaCode; DELETE FROM FingerAreaProjectDetail WHERE FingerAreaCode = @fingerAreaCode; " +
                        "DELETE FROM FingerAreaEmployee WHERE FingerAreaCode = @fingerAreaCode", new { fingerAreaCode }, transaction);
                    OperationResult = connection.Execute("DELETE FROM FingerArea WHERE FingerAreaCode = @fingerAreaCode", new { fingerAreaCode }, transaction);
                    transaction.Commit();
                }
            }
        }

        public List<FingerAreaModel> GetAllActiveArea()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<FingerAreaModel>(SelectArea + "WHERE IsVisible = 1 ORDER BY SerialNo, FingerAreaCode").ToList();
        }

        /// <summary>The visible areas named with their area code in front.</summary>
        public List<FingerAreaModel> GetAllActiveAreaWithCode()
        {
            var areas = GetAllActiveArea();
            areas.ForEach(a => { if (!string.IsNullOrEmpty(a.AreaCode)) { a.Name = a.AreaCode + " - " + a.Name; a.Arabic_Name = a.AreaCode + " - " + a.Arabic_Name; } });
            return areas;
        }

        public List<LookupModel> GetAllActiveAreaForLists()
        {
            return GetAllActiveArea().Select(a => new LookupModel { LookupCode = a.FingerAreaCode.GetValueOrDefault(), LookupName = LanguageId == Languages.Arabic ? a.Arabic_Name : a.Name,
                LookupNameAr = a.Arabic_Name, LookUpCodeStr = a.AreaCode }).ToList();
        }

        public int GetLastSerialNo()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(SerialNo) FROM FingerArea").GetValueOrDefault();
        }

        /// <summary>Binds the employees to the areas (those already bound stay once).</summary>
        public void SaveFingerAreaForEmployeeLst(List<FingerAreaEmployeeModel> employees)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = SaveEmployees(connection, transaction, employees);
                    transaction.Commit();
                }
            }
        }

        private static int SaveEmployees(IDbConnection connection, IDbTransaction transaction, IEnumerable<FingerAreaEmployeeModel> employees)
        {
            return connection.Execute("IF NOT EXISTS (SELECT 1 FROM FingerAreaEmployee WHERE FingerAreaCode = @FingerAreaCode AND EmployeeCode = @EmployeeCode) " +
                "INSERT INTO FingerAreaEmployee (FingerAreaCode, EmployeeCode) VALUES (@FingerAreaCode, @EmployeeCode)", employees, transaction);
        }

        /// <summary>The employees bound to the area searched (SrchFingerAreaCode), narrowed by division, department, section or employee.</summary>
        public List<EmployeeModel> GetEmployeesFilteresForEdit(EmployeeSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(
                    "SELECT e.EmployeeCode, e.Arabic_Name, e.English_Name, e.SectionCode, e.DepartmentCode FROM FingerAreaEmployee fe JOIN Employee e ON e.EmployeeCode = fe.EmployeeCode " +
                    "WHERE fe.FingerAreaCode = @area AND (@division IS NULL OR e.DivisionCode = @division) AND (@department IS NULL OR e.DepartmentCode = @department) " +
                    "AND (@section IS NULL OR e.SectionCode = @section) AND (@employeeCode IS NULL OR e.EmployeeCode = @employeeCode) ORDER BY e.EmployeeCode",
                    new { area = search.SrchFingerAreaCode, division = search.SrchDivisionCode, department = search.SrchDepartmentCode, section = search.SrchSectionCode, employeeCode = search.EmpCode }).ToList();
            }
        }

        /// <summary>Keeps the selected employees in their area and takes the others out of it.</summary>
        public void EditFingerAreaForEmployeeLst(List<FingerAreaEmployeesPostModel> employees)
        {
            if (employees == null)
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM FingerAreaEmployee WHERE FingerAreaCode = @FingerAreaCode AND EmployeeCode = @EmployeeCode", employees.Where(e => !e.IsSelected), transaction);
                    SaveEmployees(connection, transaction, employees.Where(e => e.IsSelected).Select(e => new FingerAreaEmployeeModel { EmployeeCode = e.EmployeeCode, FingerAreaCode = e.FingerAreaCode }));
                    transaction.Commit();
                }
            }
        }
    }

    public partial class FingerAreaProjectRepository
    {
        public List<FingerAreaProjectsModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<FingerAreaProjectsModel>("SELECT FingerAreaProjectsCode, FingerAreaCode, Name, Arabic_Name, ProjectCode FROM FingerAreaProjects ORDER BY FingerAreaProjectsCode").ToList();
        }
    }
}
