using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Resources;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    /// <summary>The recruitment dashboard's charts and the candidates behind each of their slices.</summary>
    public interface IRecDashboardService
    {
        List<ChartModel> GetAcceptedAndRejectedStatistics(Languages language, int? recruitJobCode);
        List<ChartModel> GetAcceptedAndRejectedInStageStatistics(Languages language, int? recruitJobCode, int? personalInterviewStagesCode);
        List<ChartModel> GetHaveOfferStatistics(Languages language, int? recruitJobCode);
        List<ChartModel> GetHiredStatistics(Languages language, int? recruitJobCode);
        List<RecruitJobCandidatesModel> GetCandidateAcceptedAndRejectedInJobs(Languages language, int fieldCode, int? recruitJobCode);
        List<CandidateApplyingStagesModel> GetCandidateAcceptedAndRejectedInStage(Languages language, int fieldCode, int? recruitJobCode, int personalInterviewStagesCode);
        List<RecruitJobCandidatesModel> GetCandidateHvaeJobOffer(Languages language, int fieldCode, int? recruitJobCode);
        List<RecruitJobCandidatesModel> GetCandidatesHired(Languages language, int fieldCode, int? recruitJobCode);
    }

    /// <summary>
    /// Counts of the submitted applications (table ApplyForJob) of one job or of all, by the fields of the dashboard's charts,
    /// and the applications of one field. The fields are the dashboard's own (ERPWeb CommonHelper's lists):
    /// evaluation 1 accepted (EvaluationStatus 1), 2 rejected (2), 3 no action yet (not evaluated), 4 refused by a killer question
    /// (killerQuestion 2, incompatible); stage 1 accepted, 2 rejected (ResultStatus 1/2), 3 no action yet;
    /// offer 1 has an offer, 2 has none (of the accepted); hiring 1 hired, 2 not hired, 3 no action yet (of those with an offer).
    /// No job (null, or 0 as the dashboard's lists pass it) means every job.
    /// </summary>
    public class RecDashboardService : IRecDashboardService
    {
        private const string Candidates = "SELECT a.ApplyForJobCode, a.ForeignerUserCode, a.RecruitJobCode, a.SubmissionDate, a.EvaluationStatus, a.HaveOffers, a.IsHired, " +
            "{0} AS CandidateName, {1} AS RecruitJobName, f.Email, f.PhoneNumber FROM ApplyForJob a INNER JOIN ForeignerUser f ON f.ForeignerUserCode = a.ForeignerUserCode " +
            "INNER JOIN RecruitJob j ON j.RecruitJobCode = a.RecruitJobCode WHERE a.IsSubmitted = 1 AND (ISNULL(@recruitJobCode, 0) = 0 OR a.RecruitJobCode = @recruitJobCode) ";

        private const string EvaluationField = "CASE WHEN a.EvaluationStatus = 1 THEN 1 WHEN a.EvaluationStatus = 2 THEN 2 WHEN a.killerQuestion = 2 THEN 4 ELSE 3 END";
        private const string OfferField = "CASE WHEN a.HaveOffers = 1 THEN 1 ELSE 2 END";
        private const string OfferCondition = "AND a.EvaluationStatus = 1 ";
        private const string HiredField = "CASE WHEN a.IsHired = 1 THEN 1 WHEN a.IsHired = 0 THEN 2 ELSE 3 END";
        private const string HiredCondition = "AND a.HaveOffers = 1 ";
        private const string StageField = "CASE WHEN d.ResultStatus = 1 THEN 1 WHEN d.ResultStatus = 2 THEN 2 ELSE 3 END";
        private const string Stages = "FROM JobApplyingStageDetail d INNER JOIN JobApplyingStage s ON s.JobApplyingStageCode = d.JobApplyingStageCode " +
            "INNER JOIN ApplyForJob a ON a.ApplyForJobCode = s.ApplyForJobCode INNER JOIN ForeignerUser f ON f.ForeignerUserCode = a.ForeignerUserCode " +
            "INNER JOIN RecruitJob j ON j.RecruitJobCode = a.RecruitJobCode INNER JOIN PersonalInterviewStages p ON p.PersonalInterviewStageCode = d.PersonalInterviewStageCode " +
            "WHERE (ISNULL(@recruitJobCode, 0) = 0 OR a.RecruitJobCode = @recruitJobCode) AND d.PersonalInterviewStageCode = @personalInterviewStagesCode ";

        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private static string Name(Languages language, string alias) => PersonalInterviewStagesService.Name(language, alias);

        private static Dictionary<int, string> EvaluationFields => new Dictionary<int, string>
        {
            { 1, DashboardRes.MsgAcceptedInJobs }, { 2, DashboardRes.MsgRejectedInJobs }, { 3, DashboardRes.MsgNoActionYet }, { 4, DashboardRes.MsgkillerQuestionInJobs }
        };

        private static Dictionary<int, string> StageFields => new Dictionary<int, string>
        {
            { 1, DashboardRes.MsgAcceptedInJobs }, { 2, DashboardRes.MsgRejectedInJobs }, { 3, DashboardRes.MsgNoActionYet }
        };

        private static Dictionary<int, string> OfferFields => new Dictionary<int, string>
        {
            { 1, DashboardRes.MsgHaveOffersInJobs }, { 2, DashboardRes.MsgNotHaveOffersInJobs }
        };

        private static Dictionary<int, string> HiredFields => new Dictionary<int, string>
        {
            { 1, DashboardRes.MsgHiredInJobs }, { 2, DashboardRes.MsgNotHiredInJobs }, { 3, DashboardRes.MsgNoActionYet }
        };

        /// <summary>One slice for each field (a field no row falls in counts 0), in field order.</summary>
        private static List<ChartModel> Chart(Dictionary<int, string> fields, string sql, object parameters)
        {
            Dictionary<int, int> counts;
            using (var connection = Open())
                counts = connection.Query<(int FieldCode, int Total)>(sql, parameters).ToDictionary(x => x.FieldCode, x => x.Total);
            return fields.Select(f => new ChartModel { FieldCode = f.Key, FieldName = f.Value, Value = counts.TryGetValue(f.Key, out var total) ? total : 0 }).ToList();
        }

        private static string CountBy(string field, string condition) =>
            "SELECT x.FieldCode, COUNT(*) AS Total FROM (SELECT " + field + " AS FieldCode FROM ApplyForJob a WHERE a.IsSubmitted = 1 " +
            "AND (ISNULL(@recruitJobCode, 0) = 0 OR a.RecruitJobCode = @recruitJobCode) " + condition + ") x GROUP BY x.FieldCode";

        private static List<RecruitJobCandidatesModel> List(Languages language, string field, string condition, int fieldCode, int? recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<RecruitJobCandidatesModel>(string.Format(Candidates, Name(language, "f"), Name(language, "j")) + condition +
                    "AND " + field + " = @fieldCode ORDER BY a.SubmissionDate DESC", new { fieldCode, recruitJobCode }).ToList();
        }

        public List<ChartModel> GetAcceptedAndRejectedStatistics(Languages language, int? recruitJobCode) =>
            Chart(EvaluationFields, CountBy(EvaluationField, ""), new { recruitJobCode });

        public List<ChartModel> GetHaveOfferStatistics(Languages language, int? recruitJobCode) =>
            Chart(OfferFields, CountBy(OfferField, OfferCondition), new { recruitJobCode });

        public List<ChartModel> GetHiredStatistics(Languages language, int? recruitJobCode) =>
            Chart(HiredFields, CountBy(HiredField, HiredCondition), new { recruitJobCode });

        public List<ChartModel> GetAcceptedAndRejectedInStageStatistics(Languages language, int? recruitJobCode, int? personalInterviewStagesCode) =>
            Chart(StageFields, "SELECT x.FieldCode, COUNT(*) AS Total FROM (SELECT " + StageField + " AS FieldCode " + Stages + ") x GROUP BY x.FieldCode",
                new { recruitJobCode, personalInterviewStagesCode });

        public List<RecruitJobCandidatesModel> GetCandidateAcceptedAndRejectedInJobs(Languages language, int fieldCode, int? recruitJobCode) =>
            List(language, EvaluationField, "", fieldCode, recruitJobCode);

        public List<RecruitJobCandidatesModel> GetCandidateHvaeJobOffer(Languages language, int fieldCode, int? recruitJobCode) =>
            List(language, OfferField, OfferCondition, fieldCode, recruitJobCode);

        public List<RecruitJobCandidatesModel> GetCandidatesHired(Languages language, int fieldCode, int? recruitJobCode) =>
            List(language, HiredField, HiredCondition, fieldCode, recruitJobCode);

        public List<CandidateApplyingStagesModel> GetCandidateAcceptedAndRejectedInStage(Languages language, int fieldCode, int? recruitJobCode, int personalInterviewStagesCode)
        {
            using (var connection = Open())
                return connection.Query<CandidateApplyingStagesModel>("SELECT d.JobApplyingStageDetailCode, a.ForeignerUserCode, a.RecruitJobCode, d.PersonalInterviewStageCode, d.ResultStatus, " +
                    Name(language, "f") + " AS CandidateName, " + Name(language, "j") + " AS RecruitJobName, " + Name(language, "p") + " AS PersonalInterviewStageName, f.Email, f.PhoneNumber " +
                    Stages + "AND " + StageField + " = @fieldCode ORDER BY CandidateName", new { fieldCode, recruitJobCode, personalInterviewStagesCode }).ToList();
        }
    }
}
