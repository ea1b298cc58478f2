using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>A user's track for a request type (WF_EmployeeTrack rows with a UserId), as the user request track screen keeps them.</summary>
    public partial class EmployeeTrackRepository
    {
        private string UserTrackSelect =>
            "SELECT e.EmployeeTrackId, e.EmployeeCode, e.UserId, e.RequestTypeId, " + (LanguageId == Languages.Arabic ? "r.RequestTypeName" : "r.RequestTypeNameEn") +
            " AS RequestTypeName, e.TrackId, " + (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName " +
            "FROM WF_EmployeeTrack e LEFT JOIN WF_Track t ON t.TrackId = e.TrackId LEFT JOIN WF_RequestType r ON r.RequestTypeId = e.RequestTypeId ";

        /// <summary>The users' tracks, of one user when userId is given.</summary>
        public List<EmployeeTrackModel> GetAllUserTrack(int? userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<EmployeeTrackModel>(UserTrackSelect + "WHERE e.UserId IS NOT NULL AND (@userId IS NULL OR e.UserId = @userId)", new { userId }).ToList();
        }

        public EmployeeTrackModel GetById(int employeeTrackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(UserTrackSelect + "WHERE e.EmployeeTrackId = @employeeTrackId", new { employeeTrackId });
        }

        /// <summary>True when the user has no store request track other than the row employeeTrackId.</summary>
        public bool UserNotHaveStoreTrack(int? employeeTrackId, int userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM WF_EmployeeTrack WHERE UserId = @userId AND RequestTypeId = @requestTypeId AND (@employeeTrackId IS NULL OR EmployeeTrackId <> @employeeTrackId)",
                    new { userId, requestTypeId = (int)RequestType.StoreRequest, employeeTrackId }) == 0;
        }

        public int? AddUserTrack(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<int?>(
                    "INSERT INTO WF_EmployeeTrack (EmployeeCode, UserId, RequestTypeId, TrackId) VALUES (@EmployeeCode, @UserId, @RequestTypeId, @TrackId); SELECT CAST(SCOPE_IDENTITY() AS int)",
                    new { model.EmployeeCode, model.UserId, model.RequestTypeId, model.TrackId });
                OperationResult = id == null ? -1 : 1;
                return id;
            }
        }

        public void EditUserTrack(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute(
                    "UPDATE WF_EmployeeTrack SET UserId = @UserId, RequestTypeId = @RequestTypeId, TrackId = @TrackId WHERE EmployeeTrackId = @EmployeeTrackId",
                    new { model.UserId, model.RequestTypeId, model.TrackId, model.EmployeeTrackId });
        }

        /// <summary>Deletes the user track; deletedRows gets the row removed (no row is updated, updateRow stays as given).</summary>
        public void Delete(int employeeTrackId, ref EmployeeTrackModel updateRow, ref List<EmployeeTrackModel> deletedRows)
        {
            var old = GetById(employeeTrackId);
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("DELETE FROM WF_EmployeeTrack WHERE EmployeeTrackId = @employeeTrackId", new { employeeTrackId });
            if (OperationResult > 0 && old != null)
                deletedRows.Add(old);
        }
    }
}
