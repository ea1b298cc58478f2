using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Attendance.Shifts;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The final (after attendance) signatures of the overtime requests as the final signature screen saves them: the reply with
    /// the actual minutes and the attendance's times; after the last step the request's FinalApproval becomes 1, a refusal makes it 2.
    /// </summary>
    public partial class OverTimeRequestFinalSignatureRepository
    {
        private static readonly CompensationFingerPrintSignatureRows Rows = new CompensationFingerPrintSignatureRows(
            "WF_OverTimeRequestFinalSignature", "OverTimeRequestFinalSignatureId", "OverTimeRequestId", "WF_OverTimeRequest", "FinalApproval",
            ", ActualMinutes, ActualMinutesMorning, ActualMinutesEvening, OvertimeTypeCode, OverTimeFromAttandance, OverTimeToAttandance");

        private const string WaitingSelect =
            "SELECT s.OverTimeRequestFinalSignatureId, s.OverTimeRequestId, s.StepNumber, s.UserId, ISNULL(s.Turn, 0) AS Turn, ISNULL(s.Approved, 0) AS Approved, " +
            "r.EmployeeId, {0} AS EmployeeName, r.RequestDate, r.TimeFrom, r.TimeTo, r.MinutesCount, r.OvertimeTypeCode, r.DependOn, r.CostCenter, r.OvertimeEffectCode " +
            "FROM WF_OverTimeRequestFinalSignature s INNER JOIN WF_OverTimeRequest r ON r.OverTimeRequestId = s.OverTimeRequestId " +
            "LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId WHERE s.UserId = @SrchUserId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 " +
            "AND (@SrchEmployeeId IS NULL OR r.EmployeeId = @SrchEmployeeId) AND (@SrchRequestFromDate IS NULL OR r.RequestDate >= @SrchRequestFromDate) " +
            "AND (@SrchRequestToDate IS NULL OR r.RequestDate <= @SrchRequestToDate) ORDER BY r.RequestDate DESC, s.OverTimeRequestId DESC";

        private List<T> GetWaiting<T>(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<T>(string.Format(WaitingSelect, LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name"),
                    new { searchModel.SrchUserId, searchModel.SrchEmployeeId, searchModel.SrchRequestFromDate, searchModel.SrchRequestToDate }).ToList();
        }

        /// <summary>The requests waiting for the final signature of searchModel.SrchUserId, one row a waiting signature.</summary>
        public List<OverTimeRequestFinalSignatureModel> GetOverTimeRequestFinalsByUser(RequestSearch searchModel) => GetWaiting<OverTimeRequestFinalSignatureModel>(searchModel);

        /// <summary>The same waiting requests, for the screen that adds the overtime of each one's attendance.</summary>
        public List<OverTimeRequestCalculateEmpOvertimeView> GetOverTimeCalculateEmployeesOvertime(RequestSearch searchModel) => GetWaiting<OverTimeRequestCalculateEmpOvertimeView>(searchModel);

        public OverTimeRequestFinalSignatureModel GetById(long signatureId) => Rows.GetById<OverTimeRequestFinalSignatureModel>(ConnectionString, signatureId);

        public List<OverTimeRequestFinalSignatureModel> GetByRequestIdz(List<long> overTimeRequestIds) => Rows.GetAllByIdz<OverTimeRequestFinalSignatureModel>(ConnectionString, overTimeRequestIds);

        /// <summary>True when a final signer of the request has replied (the actual minutes are then the ones that signer saved).</summary>
        public bool CheckHaveAnySignatureDone(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return Rows.AnyApproval(connection, overTimeRequestId);
        }

        /// <summary>The last final signature of the request that was replied to.</summary>
        public long GetSignatureCodeDone(long overTimeRequestId) =>
            GetByRequestIdz(new List<long> { overTimeRequestId }).Where(s => s.Approved != (byte)ApproveStatuses.Pending)
                .OrderBy(s => s.StepNumber).Select(s => (long)s.OverTimeRequestFinalSignatureId).LastOrDefault();

        /// <summary>Saves the reply on the row whose turn it is (OperationResult 0 otherwise); returns the next step's user (0 when none), its row and step.</summary>
        public int SaveSignature(OverTimeRequestFinalSignatureModel model, out long nextSignId, out int stepNumber)
        {
            int nextUserId = Rows.SaveSignature(ConnectionString, model, model.OverTimeRequestId, model.Approved, out nextSignId, out int operationResult);
            OperationResult = operationResult;
            stepNumber = nextSignId == 0 ? 0 : Rows.GetStepNumber(ConnectionString, nextSignId);
            return nextUserId;
        }

        /// <summary>Sets the request's cost center (when one was chosen) and payment; with the attendance's times, also its times, type, minutes, hours and cost.</summary>
        public int UpdateCostCenterInRequest(OverTimeRequestModel overTimeRequest, bool fromTimeAttendance)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Execute("UPDATE WF_OverTimeRequest SET CostCenter = ISNULL(@CostCenter, CostCenter), OvertimeEffectCode = @OvertimeEffectCode" +
                    (fromTimeAttendance ? ", TimeFrom = @TimeFrom, TimeTo = @TimeTo, OvertimeTypeCode = @OvertimeTypeCode, UpdatedFromFinal = @UpdatedFromFinal, " +
                                          "MinutesCount = @MinutesCount, MinutesCountAfterFactor = @MinutesCountAfterFactor, HoursCount = @HoursCount, " +
                                          "HoursCountAfterFactor = @HoursCountAfterFactor, Cost = @Cost" : "") +
                    " WHERE OverTimeRequestId = @OverTimeRequestId", overTimeRequest);
        }
    }

    public partial class OverTimeRequestRepository
    {
        public List<OverTimeRequestModel> GetByIdz(List<long> overTimeRequestIds) =>
            overTimeRequestIds.Distinct().Select(GetById).Where(r => r != null).ToList();
    }

    /// <summary>How the mixed overtime type splits an overtime between the morning type (8) and the evening type (9) by their times of day.</summary>
    public partial class OvertimeTypeRepository
    {
        public OvertimeTypeModel GetOverTimeFactor(int? employeeCode, DateTime? overtimeDate, TimeSpan timeFrom, TimeSpan timeTo) =>
            GetOverTimeFactor(employeeCode, overtimeDate, timeFrom, timeTo, timeTo < timeFrom);

        private static bool Within(OvertimeTypeModel type, TimeSpan time) => type.FromTime <= time && time <= type.ToTime;

        private static TimeSpan? Overlap(OvertimeTypeModel type, TimeSpan from, TimeSpan to)
        {
            if (type.FromTime == null || type.ToTime == null)
                return null;
            var start = from > type.FromTime.Value ? from : type.FromTime.Value;
            var end = to < type.ToTime.Value ? to : type.ToTime.Value;
            return end > start ? end - start : (TimeSpan?)null;
        }

        /// <summary>The part of from..to in the morning type's hours; the part in the evening type's hours comes out.</summary>
        public TimeSpan? GetTimeMorning(TimeSpan timeFrom, TimeSpan timeTo, out TimeSpan? eveningTime)
        {
            eveningTime = Overlap(GetById(9), timeFrom, timeTo);
            return Overlap(GetById(8), timeFrom, timeTo);
        }

        /// <summary>True when both times lie in the morning type's hours.</summary>
        public bool CheckFromAndToTimeMorning(TimeSpan timeFrom, TimeSpan timeTo)
        {
            var morning = GetById(8);
            return Within(morning, timeFrom) && Within(morning, timeTo);
        }

        /// <summary>True when the end lies in the evening type's hours; isFullFromTime when the start does too.</summary>
        public bool CheckFromAndToTimeEvening(TimeSpan timeFrom, TimeSpan timeTo, out bool isFullFromTime)
        {
            var evening = GetById(9);
            isFullFromTime = Within(evening, timeFrom);
            return Within(evening, timeTo);
        }
    }
}

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The shift type of a shift code (ShiftType).</summary>
        public ShiftTypeModel GetShiftType(int shiftCode) => new BLL.WorkFlow.LookupRepository(ConnectionString, LanguageId).GetShiftType(shiftCode);
    }
}
