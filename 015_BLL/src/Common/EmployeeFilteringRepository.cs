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
    /// The saved employee filters (table EmployeesFiltering, one row a setting type and record) on SQL
    /// Server, and the employees they pick, with Dapper. Writes join the caller's TransactionScope.
    /// </summary>
    public class EmployeeFilteringRepository : BaseRepository
    {
        public EmployeeFilteringRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The saved filter of the setting type and record, or null when none was saved.
        /// </summary>
        public EmployeeFilteringModel ViewEmployeesFiltering(int typeCode, int referenceId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeFilteringModel>(
                    "SELECT TypeCode, ReferenceId, IsActive, LocationCodes, DivisionCodes, DepartmentCodes, SectionCodes, PositionCodes, LevelCodes " +
                    "FROM EmployeesFiltering WHERE TypeCode = @typeCode AND ReferenceId = @referenceId", new { typeCode, referenceId });
            }
        }

        /// <summary>
        /// The codes of the active employees that the filter picks, comma-separated (an empty list of
        /// codes picks any).
        /// </summary>
        public string GetEmployeesSearch(EmployeeFilteringModel model)
        {
            var locations = model.LocationCodeLst;
            var divisions = model.DivisionCodeLst;
            var departments = model.DepartmentCodeLst;
            var sections = model.SectionCodeLst;
            var positions = model.PositionCodeLst;
            var levels = model.LevelCodeLst;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var codes = connection.Query<int>(
                    "SELECT EmployeeCode FROM Employee WHERE Active = 1 " +
                    (locations.Count > 0 ? "AND LocationCode IN @locations " : "") +
                    (divisions.Count > 0 ? "AND DivisionCode IN @divisions " : "") +
                    (departments.Count > 0 ? "AND DepartmentCode IN @departments " : "") +
                    (sections.Count > 0 ? "AND SectionCode IN @sections " : "") +
                    (positions.Count > 0 ? "AND PositionCode IN @positions " : "") +
                    (levels.Count > 0 ? "AND LevelCode IN @levels " : "") + "ORDER BY EmployeeCode",
                    new { locations = locations.Select(p => (int)p), divisions, departments, sections, positions, levels = levels.Select(p => (int)p) });
                return string.Join(",", codes);
            }
        }

        /// <summary>
        /// Saves the filter of its setting type and record, adding or replacing it.
        /// </summary>
        public void SaveEmployeesFilters(EmployeeFilteringModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE EmployeesFiltering SET IsActive = @IsActive, LocationCodes = @LocationCodes, DivisionCodes = @DivisionCodes, " +
                    "DepartmentCodes = @DepartmentCodes, SectionCodes = @SectionCodes, PositionCodes = @PositionCodes, LevelCodes = @LevelCodes " +
                    "WHERE TypeCode = @TypeCode AND ReferenceId = @ReferenceId; " +
                    "IF @@ROWCOUNT = 0 INSERT INTO EmployeesFiltering (TypeCode, ReferenceId, IsActive, LocationCodes, DivisionCodes, DepartmentCodes, " +
                    "SectionCodes, PositionCodes, LevelCodes) VALUES (@TypeCode, @ReferenceId, @IsActive, @LocationCodes, @DivisionCodes, @DepartmentCodes, " +
                    "@SectionCodes, @PositionCodes, @LevelCodes);",
                    new { model.TypeCode, model.ReferenceId, model.IsActive, model.LocationCodes, model.DivisionCodes, model.DepartmentCodes, model.SectionCodes, model.PositionCodes, model.LevelCodes });
            }
        }

        /// <summary>
        /// Records the employees the record's filter picks.
        /// </summary>
        public void UpdateEmployeeConditions(int referenceId, string employeeCodes, int typeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE EmployeesFiltering SET EmployeeCodes = @employeeCodes WHERE TypeCode = @typeCode AND ReferenceId = @referenceId",
                    new { referenceId, employeeCodes, typeCode });
            }
        }
    }
}
