using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class PermissionRequestRepository
    {
        /// <summary>A request row with its employee and permission type names (@arabic picks the language).</summary>
        internal const string RequestSelect = "SELECT r.PermissionRequestId, r.EmployeeId, CASE WHEN @arabic = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName, " +
            "r.TimePermissionCode, CASE WHEN @arabic = 1 THEN p.Arabic_Name ELSE p.Name END AS TimePermissionName, r.PermissionsDate, r.PermissionsDateHijri, CAST(r.TimeFrom AS time) AS TimeFrom, CAST(r.TimeTo AS time) AS TimeTo, " +
            "r.TotalMinutes, r.PYear, r.Period, r.Reason, r.MissionPlaceCode, r.MainType, r.DepartmentApproval, r.HRApproval, r.TrackCode, r.AddBy, r.AddDate, r.AddDateHijri, " +
            "r.Closed, r.CancelRequestNumber, r.FileName AS AttachementFilePath, CASE WHEN @arabic = 1 THEN t.TrackName ELSE t.TrackNameEn END AS TrackName " +
            "FROM WF_PermissionRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId LEFT JOIN TimePermissionsType p ON p.TimePermissionTypeCode = r.TimePermissionCode " +
            "LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode ";

        /// <summary>The request with its signatures (null when there is none).</summary>
        public PermissionRequestModel GetById(long permissionRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<PermissionRequestModel>(RequestSelect + "WHERE r.PermissionRequestId = @permissionRequestId",
                    new { permissionRequestId, arabic = LanguageId == Languages.Arabic });
                if (request != null)
                    request.PermissionRequestSignatures = connection.Query<PermissionRequestSignatureModel>(
                        "SELECT PermissionRequestSignatureId, PermissionRequestId, StepNumber, UserId, Turn, Approved, SignatureComment, SignatureDate, SignatureTime, SignatureDateHijri " +
                        "FROM WF_PermissionRequestSignature WHERE PermissionRequestId = @permissionRequestId ORDER BY StepNumber", new { permissionRequestId }).ToList();
                return request;
            }
        }

        /// <summary>The request as its details show it (with names and signatures).</summary>
        public PermissionRequestModel GetDetailsById(long permissionRequestId)
        {
            var request = GetById(permissionRequestId);
            if (request != null)
                request.HaveAnyApproval = request.PermissionRequestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
            return request;
        }
    }
}
