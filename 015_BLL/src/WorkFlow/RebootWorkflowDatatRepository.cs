using System.Collections.Generic;
using System.Linq;
using BLL.Base;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>Removes the work-flow module's requests and their signatures for the system reboot screen.</summary>
    public class RebootWorkflowDatatRepository : BaseRepository
    {
        private static readonly string[] Requests =
        {
            "AirTicketRequest", "CasualRequest", "ChangeDayoffRequest", "CombinedVacationsRequest", "CompensationRequestFinalDayRest",
            "CompensationRequestForADayOfRest", "DisclaimerRequest", "FingerPrintRequest", "LoanRequest", "MasterRequests",
            "NewEmployeesRequest", "NewHireRequest", "OverTimeRequestFinal", "OverTimeRequest", "OverTimeSymphonyRequest",
            "PenaltyRequest", "PermissionRequest", "PromotionRequest", "ResignationRequest"
        };

        public RebootWorkflowDatatRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// Deletes every request's signatures, then the requests. OperationResult is 1 when rows were deleted, 2 when
        /// besides some tables were not found (then named in message), 0 when nothing was deleted.
        /// </summary>
        public void DeleteAllWorkflowData(ref string message)
        {
            var missing = new List<string>();
            var tables = Requests.Select(r => "WF_" + r + "Signature").Concat(Requests.Select(r => "WF_" + r));
            int rows = TableCleaner.DeleteAll(ConnectionString, tables, missing);
            if (rows == 0)
                OperationResult = 0;
            else if (missing.Count > 0)
            {
                message = "Tables not found: " + string.Join(", ", missing);
                OperationResult = 2;
            }
            else
                OperationResult = 1;
        }
    }
}
