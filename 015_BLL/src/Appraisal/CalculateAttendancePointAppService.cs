using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface ICalculateAttendancePointAppService
    {
        int CalculateAttendancePoint(string connectionString, TimeAttendanceEvaluationModel model);
        List<TimeAttendanceEvaluationModel> GetAttendanceEvaluation(int evaluationTypeCode, int evaluationPeriodCode);
        List<TimeAttendanceEvaluationModel> GetAttendanceEvaluationDetails(int evaluationTypeCode, int evaluationPeriodCode, Languages language);
    }

    /// <summary>
    /// The attendance points of the employees evaluated in a period of an evaluation type, by the type's attendance
    /// point setup, kept per employee and point category in TimeAttendanceEvaluation. The categories are those of
    /// CommonHelper.GetPointCategory: 1 vacation, 2 penalty, 3 time permission, 4 late minutes, 5 short minutes,
    /// 6 missed entry fingerprint, 7 missed exit fingerprint.
    /// </summary>
    public partial class CalculateAttendancePointAppService : ICalculateAttendancePointAppService
    {
        public const int VacationCategory = 1, PenaltyCategory = 2, TimePermissionCategory = 3, LateCategory = 4, ShortCategory = 5, EntryFingerprintCategory = 6, ExitFingerprintCategory = 7;

        private static SqlConnection OpenConnection(string connectionString = null) => new SqlConnection(connectionString ?? AppBranchProperties.BranchAppConnection);

        private class AttendanceDay
        {
            public int EmployeeCode { get; set; }
            public string TimeIn { get; set; }
            public string TimeOut { get; set; }
            public decimal? LateHours { get; set; }
            public decimal? EarlyLeaveHours { get; set; }
            public bool? IsAbsent { get; set; }
            public int? VacationCode { get; set; }
            public int? TimePermissionTypeCode { get; set; }
        }

        /// <summary>
        /// Calculates again the period's points of every employee evaluated in it: -1 when the evaluation type has no
        /// attendance point setup; else the rows written.
        /// </summary>
        public int CalculateAttendancePoint(string connectionString, TimeAttendanceEvaluationModel model)
        {
            var service = new AttendancePointSetupAppService();
            using (var connection = OpenConnection(connectionString))
            {
                var setupCode = connection.ExecuteScalar<int?>("SELECT AttendancePointSetupCode FROM EvaluationType WHERE EvaluationTypeCode = @EvaluationTypeCode", model);
                if (setupCode == null)
                    return -1;
                var setup = service.GetById(setupCode.Value);
                if (setup == null)
                    return -1;
                var period = connection.QueryFirstOrDefault<EvaluationPeriodModel>("SELECT PeriodFromDate, PeriodToDate FROM EvaluationPeriod WHERE EvaluationPeriodCode = @EvaluationPeriodCode", model);
                if (period?.PeriodFromDate == null || period.PeriodToDate == null)
                    return 0;
                var range = new { model.EvaluationTypeCode, model.EvaluationPeriodCode, from = period.PeriodFromDate, to = period.PeriodToDate };
                var employees = connection.Query<int>("SELECT DISTINCT EmployeeCode FROM EmployeeEvaluation WHERE EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode = @EvaluationPeriodCode", range).ToList();
                var days = connection.Query<AttendanceDay>("SELECT t.EmployeeCode, t.TimeIn, t.TimeOut, t.LateHours, t.EarlyLeaveHours, t.IsAbsent, t.VacationCode, t.TimePermissionTypeCode " +
                    "FROM TimeAttendance t WHERE t.AttendanceDate BETWEEN @from AND @to AND t.EmployeeCode IN (SELECT EmployeeCode FROM EmployeeEvaluation " +
                    "WHERE EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode = @EvaluationPeriodCode)", range).ToList();
                var penalties = connection.Query<(int EmployeeCode, int PenaltyCode)>("SELECT EmployeeCode, PenaltyCode FROM EmployeePenalty WHERE PenaltyDate BETWEEN @from AND @to", range).ToList();

                var rows = new List<TimeAttendanceEvaluationModel>();
                foreach (var employeeCode in employees)
                    rows.AddRange(Points(setup, days.Where(d => d.EmployeeCode == employeeCode).ToList(), penalties.Where(p => p.EmployeeCode == employeeCode).Select(p => p.PenaltyCode).ToList())
                        .Select(p => { p.EmployeeCode = employeeCode; return p; }));

                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM TimeAttendanceEvaluation WHERE EvaluationTypeCode = @EvaluationTypeCode AND EvaluationPeriodCode = @EvaluationPeriodCode", model, transaction);
                    int written = 0;
                    foreach (var row in rows)
                    {
                        row.EvaluationTypeCode = model.EvaluationTypeCode;
                        row.EvaluationPeriodCode = model.EvaluationPeriodCode;
                        row.CreatedBy = model.CreatedBy;
                        row.CreationDate = model.CreationDate;
                        row.CreationDateHijri = model.CreationDateHijri;
                        written += connection.Execute("INSERT INTO TimeAttendanceEvaluation (EvaluationTypeCode, EvaluationPeriodCode, EmployeeCode, PointCategoryCode, TypeCode, [Count], Points, " +
                            "CreatedBy, CreationDate, CreationDateHijri) VALUES (@EvaluationTypeCode, @EvaluationPeriodCode, @EmployeeCode, @PointCategoryCode, @TypeCode, @Count, @Points, " +
                            "@CreatedBy, @CreationDate, @CreationDateHijri)", row, transaction);
                    }
                    transaction.Commit();
                    return written;
                }
            }
        }

        /// <summary>One employee's points in the period: per vacation type, penalty and permission type, for the late and short minutes and the missed fingerprints.</summary>
        private static IEnumerable<TimeAttendanceEvaluationModel> Points(AttendancePointSetupModel setup, List<AttendanceDay> days, List<int> penalties)
        {
            foreach (var vacation in setup.AttendancePointVacations ?? new List<AttendancePointVacationModel>())
            {
                var count = days.Count(d => d.VacationCode == vacation.VacationCode);
                if (count > 0)
                    yield return Row(VacationCategory, vacation.VacationCode, count, count * (vacation.Points ?? 0));
            }
            foreach (var permission in setup.AttendancePointTimePermissions ?? new List<AttendancePointTimePermissionModel>())
            {
                var count = days.Count(d => d.TimePermissionTypeCode == permission.TimePermissionTypeCode);
                if (count > 0)
                    yield return Row(TimePermissionCategory, permission.TimePermissionTypeCode, count, count * (permission.Points ?? 0));
            }
            foreach (var penalty in setup.AttendancePointPenalties ?? new List<AttendancePointPenaltyModel>())
            {
                var count = penalties.Count(p => p == penalty.PenaltyCode);
                if (count > 0)
                    yield return Row(PenaltyCategory, penalty.PenaltyCode, count, Math.Max(0, count - (penalty.Exemption ?? 0)) * (penalty.Points ?? 0));
            }
            foreach (var (category, type, minutes) in new[] { (LateCategory, AttendancePointSetupAppService.LateType, (Func<AttendanceDay, decimal?>)(d => d.LateHours)),
                                                              (ShortCategory, AttendancePointSetupAppService.ShortType, d => d.EarlyLeaveHours) })
            {
                var ranges = (setup.AttendancePointShortAndLate ?? new List<AttendancePointShortAndLateModel>()).Where(r => r.TypeCode == type).ToList();
                var hit = days.Select(d => (int)Math.Round((minutes(d) ?? 0) * 60)).Where(m => m > 0)
                    .Select(m => ranges.FirstOrDefault(r => m >= r.FromMinute && m <= r.ToMinute)).Where(r => r != null).ToList();
                if (hit.Count > 0)
                    yield return Row(category, null, hit.Count, hit.Sum(r => r.Points ?? 0));
            }
            var working = days.Where(d => d.IsAbsent != true && d.VacationCode == null).ToList();
            foreach (var (category, code, missed) in new[] { (EntryFingerprintCategory, AttendancePointSetupAppService.MissingFingerprintEntry, working.Count(d => string.IsNullOrEmpty(d.TimeIn) && !string.IsNullOrEmpty(d.TimeOut))),
                                                             (ExitFingerprintCategory, AttendancePointSetupAppService.MissingFingerprintExit, working.Count(d => !string.IsNullOrEmpty(d.TimeIn) && string.IsNullOrEmpty(d.TimeOut))) })
            {
                var rule = (setup.AttendancePointMissingFingerprints ?? new List<AttendancePointMissingFingerprintModel>()).FirstOrDefault(m => m.MissingFingerprintCode == code);
                if (rule != null && missed > 0)
                    yield return Row(category, null, missed, Math.Max(0, missed - (rule.Exemption ?? 0)) * (rule.Points ?? 0));
            }
        }

        private static TimeAttendanceEvaluationModel Row(int category, int? type, int count, double points) =>
            new TimeAttendanceEvaluationModel { PointCategoryCode = category, TypeCode = type, Count = count, Points = points };

        public List<TimeAttendanceEvaluationModel> GetAttendanceEvaluation(int evaluationTypeCode, int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<TimeAttendanceEvaluationModel>("SELECT * FROM TimeAttendanceEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode " +
                    "ORDER BY EmployeeCode, PointCategoryCode", new { evaluationTypeCode, evaluationPeriodCode }).ToList();
            }
        }

        /// <summary>The period's points with the employees' names in the language.</summary>
        public List<TimeAttendanceEvaluationModel> GetAttendanceEvaluationDetails(int evaluationTypeCode, int evaluationPeriodCode, Languages language)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<TimeAttendanceEvaluationModel>("SELECT t.*, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName " +
                    "FROM TimeAttendanceEvaluation t INNER JOIN Employee e ON e.EmployeeCode = t.EmployeeCode " +
                    "WHERE t.EvaluationTypeCode = @evaluationTypeCode AND t.EvaluationPeriodCode = @evaluationPeriodCode ORDER BY t.EmployeeCode, t.PointCategoryCode",
                    new { evaluationTypeCode, evaluationPeriodCode }).ToList();
            }
        }
    }
}
