using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeUndeclaredPositionService
    {
        int OperationResult { get; }
        List<RecruitEmployeeUndeclaredPositionModel> GetAll(Languages language, int recruitEmployeeCode);
        RecruitEmployeeUndeclaredPositionModel GetById(int recruitEmployeeUndeclaredPositionCode, Languages language);
        RecruitEmployeeUndeclaredPositionModel GetAllRecruitEmployeeUndeclare(string positionCode, int recruitEmployeeCode);
        void Save(RecruitEmployeeUndeclaredPositionModel model);
        void Remove(int recruitEmployeeUndeclaredPositionCode);
    }

    /// <summary>
    /// The undeclared positions a candidate asks for (table RecruitEmployeeUndeclaredPosition), with the position's name (table Position);
    /// IsAppliedForJob: the candidate has applied (ApplyForJob) for a recruit job of that position since. OperationResult is the rows the last write changed.
    /// </summary>
    public class RecruitEmployeeUndeclaredPositionService : IRecruitEmployeeUndeclaredPositionService
    {
        public int OperationResult { get; private set; }

        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private static string Select(Languages language) =>
            "SELECT u.RecruitEmployeeUndeclaredPositionCode, u.RecruitEmployeeCode, u.PositionCode, " + PersonalInterviewStagesService.Name(language, "p") + " AS PositionName, " +
            "CAST(CASE WHEN EXISTS (SELECT 1 FROM ApplyForJob a INNER JOIN RecruitJob j ON j.RecruitJobCode = a.RecruitJobCode INNER JOIN RecruitEmployee r ON r.ForeignerUserCode = a.ForeignerUserCode " +
            "WHERE r.RecruitEmployeeCode = u.RecruitEmployeeCode AND j.PositionCode = u.PositionCode) THEN 1 ELSE 0 END AS bit) AS IsAppliedForJob " +
            "FROM RecruitEmployeeUndeclaredPosition u LEFT JOIN Position p ON p.PositionCode = u.PositionCode ";

        public List<RecruitEmployeeUndeclaredPositionModel> GetAll(Languages language, int recruitEmployeeCode)
        {
            using (var connection = Open())
                return connection.Query<RecruitEmployeeUndeclaredPositionModel>(Select(language) + "WHERE u.RecruitEmployeeCode = @recruitEmployeeCode ORDER BY PositionName",
                    new { recruitEmployeeCode }).ToList();
        }

        public RecruitEmployeeUndeclaredPositionModel GetById(int recruitEmployeeUndeclaredPositionCode, Languages language)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<RecruitEmployeeUndeclaredPositionModel>(Select(language) + "WHERE u.RecruitEmployeeUndeclaredPositionCode = @recruitEmployeeUndeclaredPositionCode",
                    new { recruitEmployeeUndeclaredPositionCode });
        }

        /// <summary>The candidate's choice of the position (an empty model when there is none).</summary>
        public RecruitEmployeeUndeclaredPositionModel GetAllRecruitEmployeeUndeclare(string positionCode, int recruitEmployeeCode)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<RecruitEmployeeUndeclaredPositionModel>(Select(AppBranchProperties.CurrentLanguage) +
                    "WHERE u.PositionCode = @positionCode AND u.RecruitEmployeeCode = @recruitEmployeeCode", new { positionCode, recruitEmployeeCode })
                    ?? new RecruitEmployeeUndeclaredPositionModel { PositionCode = positionCode, RecruitEmployeeCode = recruitEmployeeCode };
        }

        /// <summary>Adds the candidate's choice of the position once (a second save of the same position changes nothing).</summary>
        public void Save(RecruitEmployeeUndeclaredPositionModel model)
        {
            using (var connection = Open())
            {
                var code = connection.ExecuteScalar<int?>("IF NOT EXISTS (SELECT 1 FROM RecruitEmployeeUndeclaredPosition WHERE RecruitEmployeeCode = @RecruitEmployeeCode AND PositionCode = @PositionCode) " +
                    "INSERT INTO RecruitEmployeeUndeclaredPosition (RecruitEmployeeCode, PositionCode) OUTPUT INSERTED.RecruitEmployeeUndeclaredPositionCode VALUES (@RecruitEmployeeCode, @PositionCode)", model);
                model.RecruitEmployeeUndeclaredPositionCode = code;
                OperationResult = code.HasValue ? 1 : 0;
            }
        }

        public void Remove(int recruitEmployeeUndeclaredPositionCode)
        {
            using (var connection = Open())
                OperationResult = connection.Execute("DELETE FROM RecruitEmployeeUndeclaredPosition WHERE RecruitEmployeeUndeclaredPositionCode = @recruitEmployeeUndeclaredPositionCode",
                    new { recruitEmployeeUndeclaredPositionCode });
        }
    }
}
