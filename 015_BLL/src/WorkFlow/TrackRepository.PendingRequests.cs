using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// Whether a track still has requests waiting for their signatures (the track screen shows it on the track's form):
    /// a request of the track (TrackCode) that no step has approved or refused yet (DepartmentApproval 0). A request type
    /// whose requests are kept only by the workflow web API has no table here and no waiting request.
    /// </summary>
    public static class TrackPendingRequests
    {
        internal static bool Pending(BaseRepository repository, string table, int trackId, string trackColumn = "TrackCode", string where = "")
        {
            using (var connection = new SqlConnection(repository.Connection))
            {
                if (connection.ExecuteScalar<int?>("SELECT OBJECT_ID(@table)", new { table }) == null)
                    return false;
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + table + " WHERE " + trackColumn + " = @trackId AND ISNULL(DepartmentApproval, 0) = 0" + where,
                    new { trackId }) > 0;
            }
        }

        public static bool CheckHaveOverTimeRequestByTrackId(this OverTimeRequestRepository repository, int trackId) => Pending(repository, "WF_OverTimeRequest", trackId);
        public static bool CheckHaveAirTicketRequestByTrackId(this AirTicketRequestRepository repository, int trackId) => Pending(repository, "WF_AirTicketRequest", trackId);
        public static bool CheckHaveFingerPrintRequestByTrackId(this FingerPrintRequestRepository repository, int trackId) => Pending(repository, "WF_FingerPrintRequest", trackId);
        public static bool CheckHaveResignationRequestByTrackId(this ResignationRequestRepository repository, int trackId) => Pending(repository, "WF_ResignationRequest", trackId);
        public static bool CheckHaveCasualRequestByTrackId(this CasualRequestRepository repository, int trackId) => Pending(repository, "WF_CasualRequest", trackId);
        public static bool CheckHaveLoanRequestByTrackId(this LoanRequestRepository repository, int trackId) => Pending(repository, "WF_LoanRequest", trackId);
        public static bool CheckHavePromotionRequestByTrackId(this PromotionRequestRepository repository, int trackId) => Pending(repository, "WF_PromotionRequest", trackId);
        public static bool CheckHavePenaltyRequestByTrackId(this PenaltyRequestRepository repository, int trackId) => Pending(repository, "WF_PenaltyRequest", trackId);
        public static bool CheckHaveChangeDayoffRequestByTrackId(this ChangeDayoffRequestRepository repository, int trackId) => Pending(repository, "WF_ChangeDayoffRequest", trackId);
        public static bool CheckHaveNewEmployeesRequestByTrackId(this NewEmployeesRequestRepository repository, int trackId) => Pending(repository, "WF_NewEmployeesRequest", trackId);
        public static bool CheckHaveCompensationRequestForADayOfRestByTrackId(this CompensationRequestForADayOfRestRepository repository, int trackId) =>
            Pending(repository, "WF_CompensationRequestForADayOfRest", trackId);
        public static bool CheckHaveFinalApprovalForCompensationRequestByTrackId(this CompensationRequestFinalDayRestSignatureRepository repository, int trackId) =>
            Pending(repository, "WF_CompensationRequestFinalDayRest", trackId);
        /// <summary>The disclaimer of a resignation goes through the resignation's DisclaimerTrackCode.</summary>
        public static bool CheckHaveDisclaimerRequestByTrackId(this DisclaimerRequestSignatureRepository repository, int trackId) =>
            Pending(repository, "WF_ResignationRequest", trackId, "DisclaimerTrackCode");
        /// <summary>The final approval of overtime: an approved overtime request whose final signatures are still waiting, while the track is a final-approval track.</summary>
        public static bool CheckHaveFinalApprovalForOvertimeRequestByTrackId(this OverTimeRequestFinalSignatureRepository repository, int trackId)
        {
            using (var connection = new SqlConnection(repository.Connection))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_OverTimeRequestFinalSignature s WHERE ISNULL(s.Approved, 0) = 0 " +
                    "AND EXISTS (SELECT 1 FROM WF_Track t WHERE t.TrackId = @trackId AND t.RequestTypeId = @finalType)",
                    new { trackId, finalType = (int)RequestType.OvertimeRequestFinal }) > 0;
        }
    }

    public partial class CombinedVacationsRequestRepository
    {
        public bool CheckHavePendingRequestByTrackId(int trackId) => TrackPendingRequests.Pending(this, "WF_CombinedVacationsRequest", trackId, where: " AND ISNULL(Canceled, 0) = 0");
    }

    /// <summary>The master requests (WF_MasterRequests: the request types without a table of their own).</summary>
    public abstract class MasterRequestsRepository : WorkFlowSignatureRepositoryBase
    {
        protected MasterRequestsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public bool CheckHavePendingRequestByTrackId(int trackId, int requestTypeId) =>
            TrackPendingRequests.Pending(this, "WF_MasterRequests", trackId, where: " AND RequestTypeCode = " + requestTypeId);
    }

    /// <summary>Air ticket requests (no table of theirs in the branch database); the track screen asks them for waiting requests.</summary>
    public partial class AirTicketRequestRepository : BaseRepository, IDisposable
    {
        public AirTicketRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Casual requests (no table of theirs in the branch database); the track screen asks them for waiting requests.</summary>
    public partial class CasualRequestRepository : BaseRepository, IDisposable
    {
        public CasualRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Day-off change requests (WF_ChangeDayoffRequest); the track screen asks them for waiting requests.</summary>
    public partial class ChangeDayoffRequestRepository : BaseRepository, IDisposable
    {
        public ChangeDayoffRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
