using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The other employee track screen: the employees' tracks per "other" code (WF_OtherEmployeeTrack: OtherEmployeeTrackId,
    /// EmployeeCode, RequestTypeId, OtherCode, TrackId). The screen's grid lists one row per employee, keyed by the employee.
    /// </summary>
    public partial class OtherEmployeeTrackRepository
    {
        private string OtherSelect =>
            "SELECT o.OtherEmployeeTrackId, o.EmployeeCode AS EmployeeId, o.RequestTypeId, o.OtherCode, o.TrackId, " +
            (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, " +
            (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName " +
            "FROM WF_OtherEmployeeTrack o LEFT JOIN WF_Track t ON t.TrackId = o.TrackId LEFT JOIN Employee e ON e.EmployeeCode = o.EmployeeCode ";

        /// <summary>The employees of the user's scope that have other tracks, one row each, a page of them.</summary>
        public PagingResult<OtherEmployeeTrackModel> GetAll(SerchEmpTrackModel search, PagingRequest paging)
        {
            var sections = (search.CurrentEmpSectionCode ?? new List<string>()).DefaultIfEmpty(string.Empty);
            var employees = (search.CurrentEmpUserEmployees ?? new List<int>()).DefaultIfEmpty(0);
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<OtherEmployeeTrackModel>(
                    OtherSelect + "WHERE o.OtherEmployeeTrackId = (SELECT MIN(x.OtherEmployeeTrackId) FROM WF_OtherEmployeeTrack x WHERE x.EmployeeCode = o.EmployeeCode) " +
                    "AND (e.SectionCode IN @sections OR e.EmployeeCode IN @employees OR e.EmployeeCode = @currentEmployeeCode) ORDER BY o.EmployeeCode",
                    new { sections, employees, currentEmployeeCode = search.CurrentEmployeeCode }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (System.Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<OtherEmployeeTrackModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        public List<OtherEmployeeTrackModel> GetByEmployeeId(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<OtherEmployeeTrackModel>(OtherSelect + "WHERE o.EmployeeCode = @employeeCode ORDER BY o.RequestTypeId, o.OtherCode", new { employeeCode }).ToList();
        }

        /// <summary>The employee's first track row (the grid's row of the employee).</summary>
        public OtherEmployeeTrackModel GetById(int employeeCode)
        {
            return GetByEmployeeId(employeeCode).FirstOrDefault();
        }

        /// <summary>The employee's track of the request type for the other code, or null.</summary>
        public OtherEmployeeTrackModel GetOtherEmployeeTrack(int employeeCode, int? otherCode, int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<OtherEmployeeTrackModel>(OtherSelect + "WHERE o.EmployeeCode = @employeeCode AND o.RequestTypeId = @requestTypeId AND o.OtherCode = @otherCode",
                    new { employeeCode, otherCode, requestTypeId });
        }

        /// <summary>The employee's track of the request type without an other code, or null.</summary>
        public OtherEmployeeTrackModel GetEmployeeTrack(int employeeCode, int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<OtherEmployeeTrackModel>(OtherSelect + "WHERE o.EmployeeCode = @employeeCode AND o.RequestTypeId = @requestTypeId AND o.OtherCode IS NULL",
                    new { employeeCode, requestTypeId });
        }

        /// <summary>The employee's track of a vacation type (an empty model when there is none).</summary>
        public OtherEmployeeTrackModel GetVacationEmployeeTrack(int employeeCode, int requestTypeId, byte vacationCode)
        {
            return GetOtherEmployeeTrack(employeeCode, vacationCode, requestTypeId) ?? new OtherEmployeeTrackModel();
        }

        /// <summary>True when one of the employees has an other track already.</summary>
        public bool AreSectionEmployeesAssignedToTrack(List<int> employeeCodes)
        {
            if (employeeCodes == null || employeeCodes.Count == 0)
                return false;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_OtherEmployeeTrack WHERE EmployeeCode IN @employeeCodes", new { employeeCodes }) > 0;
        }

        public void Add(OtherEmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("INSERT INTO WF_OtherEmployeeTrack (EmployeeCode, RequestTypeId, OtherCode, TrackId) VALUES (@EmployeeId, @RequestTypeId, @OtherCode, @TrackId)",
                    new { model.EmployeeId, model.RequestTypeId, model.OtherCode, model.TrackId });
        }

        /// <summary>Sets the track of the employee's row of the request type and other code.</summary>
        public void Edit(OtherEmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute(
                    "UPDATE WF_OtherEmployeeTrack SET TrackId = @TrackId WHERE EmployeeCode = @EmployeeId AND RequestTypeId = @RequestTypeId " +
                    "AND ((@OtherCode IS NULL AND OtherCode IS NULL) OR OtherCode = @OtherCode)",
                    new { model.EmployeeId, model.RequestTypeId, model.OtherCode, model.TrackId });
        }

        /// <summary>Deletes the employee's other tracks; deletedRecords gets the rows removed (no row is updated, updatedRecord stays as given).</summary>
        public void Delete(int employeeCode, ref OtherEmployeeTrackModel updatedRecord, ref List<OtherEmployeeTrackModel> deletedRecords)
        {
            var rows = GetByEmployeeId(employeeCode);
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("DELETE FROM WF_OtherEmployeeTrack WHERE EmployeeCode = @employeeCode", new { employeeCode });
            if (OperationResult > 0)
                deletedRecords.AddRange(rows);
        }
    }
}
