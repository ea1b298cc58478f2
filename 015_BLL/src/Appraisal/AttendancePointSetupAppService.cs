using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public partial interface IAttendancePointSetupAppService
    {
        PagingResult<AttendancePointSetupModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        AttendancePointSetupModel GetById(int id);
        List<AttendancePointSetupModel> GetAttendancePoint();
        byte CheckDuplicateMinuts(AttendancePointSetupModel model, ref string errorMessage);
        byte CheckDuplicateTyps(AttendancePointSetupModel model, ref string errorMessage);
        int Save(AttendancePointSetupModel model);
        int Remove(int id);
    }

    /// <summary>
    /// How attendance counts in the appraisal (table AttendancePointSetup): the points a missed fingerprint costs
    /// (AttendancePointMissingFingerprint: 1 entry, 2 exit), each range of late or short minutes
    /// (AttendancePointShortAndLate: type 1 late, 2 short), each vacation type, time permission type and penalty
    /// (AttendancePointVacation, AttendancePointTimePermission, AttendancePointPenalty). Exemption is how many
    /// times go free before the points count.
    /// </summary>
    public partial class AttendancePointSetupAppService : AppraisalTableService<AttendancePointSetupModel>, IAttendancePointSetupAppService
    {
        public const int LateType = 1;
        public const int ShortType = 2;
        public const int MissingFingerprintEntry = 1;
        public const int MissingFingerprintExit = 2;

        public AttendancePointSetupAppService() : base("AttendancePointSetup", "AttendancePointSetupCode")
        {
        }

        public List<AttendancePointSetupModel> GetAttendancePoint() => GetList();

        public override AttendancePointSetupModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model == null)
                return null;
            using (var connection = OpenConnection())
            {
                var key = new { id };
                model.AttendancePointMissingFingerprints = connection.Query<AttendancePointMissingFingerprintModel>("SELECT * FROM AttendancePointMissingFingerprint WHERE AttendancePointSetupCode = @id", key).ToList();
                model.AttendancePointShortAndLate = connection.Query<AttendancePointShortAndLateModel>("SELECT * FROM AttendancePointShortAndLate WHERE AttendancePointSetupCode = @id ORDER BY TypeCode, FromMinute", key).ToList();
                model.AttendancePointPenalties = connection.Query<AttendancePointPenaltyModel>("SELECT * FROM AttendancePointPenalty WHERE AttendancePointSetupCode = @id", key).ToList();
                model.AttendancePointVacations = connection.Query<AttendancePointVacationModel>("SELECT * FROM AttendancePointVacation WHERE AttendancePointSetupCode = @id", key).ToList();
                model.AttendancePointTimePermissions = connection.Query<AttendancePointTimePermissionModel>("SELECT * FROM AttendancePointTimePermission WHERE AttendancePointSetupCode = @id", key).ToList();
            }
            return model;
        }

        /// <summary>1 (with the message) when a late or a short minutes range is reversed or overlaps another of its kind; 0 when they are right.</summary>
        public byte CheckDuplicateMinuts(AttendancePointSetupModel model, ref string errorMessage)
        {
            foreach (var ranges in new[] { model.AttendancePointLateList, model.AttendancePointShortList })
            {
                var list = (ranges ?? new List<AttendancePointShortAndLateModel>()).OrderBy(r => r.FromMinute).ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].FromMinute > list[i].ToMinute || (i > 0 && list[i].FromMinute <= list[i - 1].ToMinute))
                    {
                        errorMessage = AttendancePointSetupRes.MsgMinutesOverlapped;
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>1 (with the message) when a vacation type, time permission type or penalty is given points twice; 0 when none is.</summary>
        public byte CheckDuplicateTyps(AttendancePointSetupModel model, ref string errorMessage)
        {
            bool repeated = (model.AttendancePointVacations ?? new List<AttendancePointVacationModel>()).GroupBy(v => v.VacationCode).Any(g => g.Count() > 1)
                || (model.AttendancePointTimePermissions ?? new List<AttendancePointTimePermissionModel>()).GroupBy(v => v.TimePermissionTypeCode).Any(g => g.Count() > 1)
                || (model.AttendancePointPenalties ?? new List<AttendancePointPenaltyModel>()).GroupBy(v => v.PenaltyCode).Any(g => g.Count() > 1);
            if (!repeated)
                return 0;
            errorMessage = AttendancePointSetupRes.MsgTypeRepeated;
            return 1;
        }

        /// <summary>Saves the setup, then replaces its rows: the fingerprint entry and exit points, the late and short lists, the types and penalties.</summary>
        public override int Save(AttendancePointSetupModel model)
        {
            var result = base.Save(model);
            if (result <= 0)
                return result;
            var code = model.AttendancePointSetupCode;
            var shortAndLate = (model.AttendancePointLateList ?? new List<AttendancePointShortAndLateModel>()).Select(r => { r.TypeCode = LateType; return r; })
                .Concat((model.AttendancePointShortList ?? new List<AttendancePointShortAndLateModel>()).Select(r => { r.TypeCode = ShortType; return r; })).ToList();
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var table in new[] { "AttendancePointMissingFingerprint", "AttendancePointShortAndLate", "AttendancePointPenalty", "AttendancePointVacation", "AttendancePointTimePermission" })
                        connection.Execute("DELETE FROM " + table + " WHERE AttendancePointSetupCode = @code", new { code }, transaction);
                    Insert(connection, transaction, "INSERT INTO AttendancePointMissingFingerprint (AttendancePointSetupCode, MissingFingerprintCode, Points, Exemption) VALUES (@code, @MissingFingerprintCode, @Points, @Exemption)", code,
                        new[]
                        {
                            new AttendancePointMissingFingerprintModel { MissingFingerprintCode = MissingFingerprintEntry, Points = model.PointMissingFingerEntry, Exemption = model.ExemptionMissingFingerEntry },
                            new AttendancePointMissingFingerprintModel { MissingFingerprintCode = MissingFingerprintExit, Points = model.PointMissingFingerExit, Exemption = model.ExemptionMissingFingerExit }
                        });
                    Insert(connection, transaction, "INSERT INTO AttendancePointShortAndLate (AttendancePointSetupCode, TypeCode, FromMinute, ToMinute, Points) VALUES (@code, @TypeCode, @FromMinute, @ToMinute, @Points)", code, shortAndLate);
                    Insert(connection, transaction, "INSERT INTO AttendancePointPenalty (AttendancePointSetupCode, PenaltyCode, Points, Exemption) VALUES (@code, @PenaltyCode, @Points, @Exemption)", code, model.AttendancePointPenalties);
                    Insert(connection, transaction, "INSERT INTO AttendancePointVacation (AttendancePointSetupCode, VacationCode, Points) VALUES (@code, @VacationCode, @Points)", code, model.AttendancePointVacations);
                    Insert(connection, transaction, "INSERT INTO AttendancePointTimePermission (AttendancePointSetupCode, TimePermissionTypeCode, Points) VALUES (@code, @TimePermissionTypeCode, @Points)", code, model.AttendancePointTimePermissions);
                    transaction.Commit();
                }
            }
            return result;
        }

        private static void Insert<T>(IDbConnection connection, IDbTransaction transaction, string sql, int? code, IEnumerable<T> rows)
        {
            foreach (var row in rows ?? Enumerable.Empty<T>())
            {
                var parameters = new DynamicParameters(row);
                parameters.Add("code", code);
                connection.Execute(sql, parameters, transaction);
            }
        }

        /// <summary>-1 when an evaluation type uses the setup; else the rows deleted.</summary>
        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationType WHERE AttendancePointSetupCode = @id", new { id }) > 0)
                    return -1;
                foreach (var table in new[] { "AttendancePointMissingFingerprint", "AttendancePointShortAndLate", "AttendancePointPenalty", "AttendancePointVacation", "AttendancePointTimePermission" })
                    connection.Execute("DELETE FROM " + table + " WHERE AttendancePointSetupCode = @id", new { id });
            }
            return base.Remove(id);
        }
    }
}
