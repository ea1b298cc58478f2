using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// Which track an employee's requests of a request type go through (table WF_EmployeeTrack), read with
    /// Dapper. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class EmployeeTrackRepository : BaseRepository, IDisposable
    {
        public EmployeeTrackRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The employee's track for the request type; when the employee has none, the request type's default
        /// track unless useDefaultTrack is false; null when there is none.
        /// </summary>
        public EmployeeTrackModel GetEmployeeTrack(int employeeCode, int requestTypeId, bool useDefaultTrack = true)
        {
            var trackName = LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn";
            var requestTypeName = LanguageId == Languages.Arabic ? "r.RequestTypeName" : "r.RequestTypeNameEn";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(
                    "SELECT e.EmployeeTrackId, e.EmployeeCode, e.RequestTypeId, " + requestTypeName + " AS RequestTypeName, e.TrackId, " + trackName + " AS TrackName " +
                    "FROM WF_EmployeeTrack e INNER JOIN WF_Track t ON t.TrackId = e.TrackId LEFT JOIN WF_RequestType r ON r.RequestTypeId = e.RequestTypeId " +
                    "WHERE e.EmployeeCode = @employeeCode AND e.RequestTypeId = @requestTypeId", new { employeeCode, requestTypeId })
                    ?? (useDefaultTrack
                        ? connection.QueryFirstOrDefault<EmployeeTrackModel>(
                            "SELECT 0 AS EmployeeTrackId, @employeeCode AS EmployeeCode, t.RequestTypeId, " + requestTypeName + " AS RequestTypeName, t.TrackId, " + trackName + " AS TrackName " +
                            "FROM WF_Track t LEFT JOIN WF_RequestType r ON r.RequestTypeId = t.RequestTypeId WHERE t.RequestTypeId = @requestTypeId AND t.IsDefault = 1",
                            new { employeeCode, requestTypeId })
                        : null);
            }
        }

        public void Dispose()
        {
        }
    }
}
