using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The employee track screen: the employees' tracks of each request type (WF_EmployeeTrack: EmployeeTrackId, EmployeeCode,
    /// RequestTypeId, TrackId) and the tracks kept for an "other" code of a request type - a monthly effect type, a time
    /// permission type - (WF_OtherEmployeeTrack: EmployeeCode, RequestTypeId, OtherCode, TrackId; a row without employee is
    /// the code's default).
    /// </summary>
    public partial class EmployeeTrackRepository
    {
        private string TrackName => LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn";

        private string EmployeeTrackSelect =>
            "SELECT e.EmployeeTrackId, e.EmployeeCode, e.RequestTypeId, " + (LanguageId == Languages.Arabic ? "r.RequestTypeName" : "r.RequestTypeNameEn") +
            " AS RequestTypeName, e.TrackId, " + TrackName + " AS TrackName, ISNULL(t.IsOverloadBudget, 0) AS IsOverloadBudget " +
            "FROM WF_EmployeeTrack e LEFT JOIN WF_Track t ON t.TrackId = e.TrackId LEFT JOIN WF_RequestType r ON r.RequestTypeId = e.RequestTypeId ";

        /// <summary>One row per employee of the user's scope that has tracks (the employee's first track row).</summary>
        public List<EmployeeTrackModel> GetAll(SerchEmpTrackModel search, string country)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sections = search.CurrentEmpSectionCode ?? new List<string>();
                var employees = (search.CurrentEmpUserEmployees ?? new List<int>()).Union(search.CurrentUserEmployeesFullOption ?? new List<int>()).ToList();
                return connection.Query<EmployeeTrackModel>(
                    EmployeeTrackSelect + "INNER JOIN Employee em ON em.EmployeeCode = e.EmployeeCode " +
                    "WHERE e.UserId IS NULL AND e.EmployeeTrackId = (SELECT MIN(x.EmployeeTrackId) FROM WF_EmployeeTrack x WHERE x.EmployeeCode = e.EmployeeCode AND x.UserId IS NULL) " +
                    "AND (em.SectionCode IN @sections OR em.EmployeeCode IN @employees OR em.EmployeeCode = @currentEmployeeCode) " +
                    "AND (@locationCode IS NULL OR em.LocationCode = @locationCode) ORDER BY e.EmployeeCode",
                    new { sections = sections.DefaultIfEmpty(string.Empty), employees = employees.DefaultIfEmpty(0), currentEmployeeCode = search.CurrentEmployeeCode, locationCode = search.LocationCode }).ToList();
            }
        }

        /// <summary>The tracks of a request type.</summary>
        public List<TrackModel> GetLstTrackByRequestType(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TrackModel>(
                    "SELECT TrackId, " + (LanguageId == Languages.Arabic ? "TrackName" : "TrackNameEn") + " AS TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault " +
                    "FROM WF_Track WHERE RequestTypeId = @requestTypeId ORDER BY TrackId", new { requestTypeId }).ToList();
        }

        /// <summary>The track the employee's track of the other code gives (else the employee's own track of the request type).</summary>
        public EmployeeTrackModel GetEmployeeTrackForMonthlyEffectsReq(int employeeCode, int requestTypeId, int? monthlyEffectTypeCode)
        {
            return GetOtherTrack(employeeCode, requestTypeId, monthlyEffectTypeCode) ?? GetEmployeeTrack(employeeCode, requestTypeId) ?? new EmployeeTrackModel();
        }

        /// <summary>The default track of a monthly effect type (an empty model, TrackId null, when it has none).</summary>
        public EmployeeTrackModel GetMonthlyEffectsRequestTrackByType(int requestTypeId, int? monthlyEffectTypeCode)
        {
            return GetOtherTrack(null, requestTypeId, monthlyEffectTypeCode) ?? new EmployeeTrackModel();
        }

        /// <summary>The default track of a time permission type (an empty model, TrackId null, when it has none).</summary>
        public EmployeeTrackModel GetPermissionRequestTrackByType(int requestTypeId, byte? timePermissionCode)
        {
            return GetOtherTrack(null, requestTypeId, timePermissionCode) ?? new EmployeeTrackModel();
        }

        private EmployeeTrackModel GetOtherTrack(int? employeeCode, int requestTypeId, int? otherCode)
        {
            if (otherCode == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(
                    "SELECT o.EmployeeCode, o.RequestTypeId, o.TrackId, " + TrackName + " AS TrackName, ISNULL(t.IsOverloadBudget, 0) AS IsOverloadBudget " +
                    "FROM WF_OtherEmployeeTrack o INNER JOIN WF_Track t ON t.TrackId = o.TrackId " +
                    "WHERE o.RequestTypeId = @requestTypeId AND o.OtherCode = @otherCode AND ((@employeeCode IS NULL AND o.EmployeeCode IS NULL) OR o.EmployeeCode = @employeeCode)",
                    new { employeeCode, requestTypeId, otherCode });
        }

        /// <summary>The employee's track rows.</summary>
        public List<EmployeeTrackModel> GetByEmployeeId(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<EmployeeTrackModel>(EmployeeTrackSelect + "WHERE e.EmployeeCode = @employeeCode AND e.UserId IS NULL ORDER BY e.RequestTypeId", new { employeeCode }).ToList();
        }

        /// <summary>The employee's track row of the request type, or null.</summary>
        public EmployeeTrackModel GetTrackByEmployeeAndRequest(int employeeCode, int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(EmployeeTrackSelect + "WHERE e.EmployeeCode = @employeeCode AND e.RequestTypeId = @requestTypeId AND e.UserId IS NULL",
                    new { employeeCode, requestTypeId });
        }

        /// <summary>True when one of the employees has a track already.</summary>
        public bool AreSectionEmployeesAssignedToTrack(List<int?> employeeCodes)
        {
            var codes = employeeCodes.Where(p => p.HasValue).Select(p => p.Value).ToList();
            if (codes.Count == 0)
                return false;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_EmployeeTrack WHERE UserId IS NULL AND EmployeeCode IN @codes", new { codes }) > 0;
        }

        /// <summary>True when an active employee of the search has a track of one of the request types.</summary>
        public bool AreThereEmployeesAssignedToTracks(EmployeeSearch search, List<int> requestTypes)
        {
            var codes = new BLL.Personal.EmployeeRepository(ConnectionString, LanguageId).GetEmployees(search, null).Select(p => p.EmployeeCode).ToList();
            if (codes.Count == 0 || requestTypes == null || requestTypes.Count == 0)
                return false;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_EmployeeTrack WHERE UserId IS NULL AND EmployeeCode IN @codes AND RequestTypeId IN @requestTypes",
                    new { codes, requestTypes }) > 0;
        }

        public void Add(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) VALUES (@EmployeeCode, @RequestTypeId, @TrackId)",
                    new { model.EmployeeCode, model.RequestTypeId, model.TrackId });
        }

        /// <summary>Sets the track of the employee's row of the request type.</summary>
        public void Edit(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("UPDATE WF_EmployeeTrack SET TrackId = @TrackId WHERE EmployeeCode = @EmployeeCode AND RequestTypeId = @RequestTypeId AND UserId IS NULL",
                    new { model.EmployeeCode, model.RequestTypeId, model.TrackId });
        }
    }
}
