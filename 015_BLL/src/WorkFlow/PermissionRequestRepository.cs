using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The time permission requests (table WF_PermissionRequest). Partial: each screen adds its own members in its own file.</summary>
    public partial class PermissionRequestRepository : BaseRepository, IDisposable
    {
        public PermissionRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The printed time permission request: the request with its employee, permission type and track names.</summary>
        public PermissionRequestReportMode GetPermissionReportDetails(long permissionRequestId)
        {
            bool arabic = LanguageId == Languages.Arabic;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PermissionRequestReportMode>(
                    "SELECT r.PermissionRequestId, r.EmployeeId, " + (arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, e.LocationCode, " +
                    "r.TimePermissionCode, " + (arabic ? "p.Arabic_Name" : "p.Name") + " AS TimePermissionName, " +
                    "r.PermissionsDate, r.PermissionsDateHijri, r.TimeFrom, r.TimeTo, r.TotalMinutes, r.Reason, " +
                    (arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, r.AddDate, r.Closed " +
                    "FROM WF_PermissionRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId " +
                    "LEFT JOIN TimePermissionsType p ON p.TimePermissionTypeCode = r.TimePermissionCode LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode " +
                    "WHERE r.PermissionRequestId = @permissionRequestId",
                    new { permissionRequestId }) ?? new PermissionRequestReportMode { PermissionRequestId = permissionRequestId };
            }
        }

        public void Dispose()
        {
        }
    }
}
