using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public partial interface IRecruitJobQuestionService
    {
        List<RecruitJobQuestionModel> GetLstRecruitJobQuestion(Languages language, int recruitJobCode);
    }

    public partial class RecruitJobQuestionService
    {
        /// <summary>The job's questions with their templates' type and name (QuestionTemplate), in order.</summary>
        public List<RecruitJobQuestionModel> GetLstRecruitJobQuestion(Languages language, int recruitJobCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<RecruitJobQuestionModel>("SELECT q.*, t.QuestionTypeCode, " + PersonalInterviewStagesService.Name(language, "t") + " AS QuestionName " +
                    "FROM RecruitJobQuestion q INNER JOIN QuestionTemplate t ON t.QuestionTemplateCode = q.QuestionTemplateCode WHERE q.RecruitJobCode = @recruitJobCode " +
                    "ORDER BY q.RecruitJobQuestionCode", new { recruitJobCode }).ToList();
        }
    }

    public partial interface IApplyForJobService
    {
        void Edit(ApplyForJobModel model);
    }

    public partial class ApplyForJobService
    {
        /// <summary>Submits the candidate's application for the job with its answers' grade and killer status; OperationResult is the rows changed.</summary>
        public void Edit(ApplyForJobModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                OperationResult = connection.Execute("UPDATE ApplyForJob SET IsSubmitted = @IsSubmitted, SubmissionDate = @SubmissionDate, SubmissionDateHijri = @SubmissionDateHijri, " +
                    "TotalGrade = @TotalGrade, HaveQuestion = @HaveQuestion, killerQuestion = @killerQuestion WHERE ForeignerUserCode = @ForeignerUserCode AND RecruitJobCode = @RecruitJobCode", model);
        }
    }

    public interface IJobQuestionAnswerService
    {
        int OperationResult { get; }
        List<JobQuestionAnswerModel> GetLstRecruitJobAnswer(int foreignerUserCode, int recruitJobCode);
        JobQuestionAnswerModel GetRecruitJobAnswer(int foreignerUserCode, int questionTemplateCode, int recruitJobCode);
        bool IsClosedAnswerCorrect(int questionTemplateCode, int questionTemplateChoiceCode, int recruitJobCode);
        bool IsNumRangeAnswerCorrect(int questionTemplateCode, int answer, int recruitJobCode);
        bool IsDateRangeAnswerCorrect(int questionTemplateCode, DateTime answer, int recruitJobCode);
        bool IsMultiChoiceAnswerCorrect(int questionTemplateCode, int questionTemplateChoiceCode, int recruitJobCode);
        void Save(JobQuestionAnswerModel model);
        decimal GetRecruitJobAnswersTotalGradeForUser(int recruitJobCode, int foreignerUserCode);
        byte KillerAnswerStatus(int recruitJobCode, int foreignerUserCode);
    }

    /// <summary>
    /// A candidate's answers to a job's questions (table RecruitJobQuestionAnswer, one row for each question). The right answer
    /// is the template's (QuestionTemplate): a closed or multiple-choice answer is a choice marked IsCorrect
    /// (QuestionTemplateChoice), a number or a date must fall within FromNumber-ToNumber or FromDate-ToDate.
    /// </summary>
    public class JobQuestionAnswerService : IJobQuestionAnswerService
    {
        public int OperationResult { get; private set; }

        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private const string Key = "ForeignerUserCode = @foreignerUserCode AND RecruitJobCode = @recruitJobCode";

        public List<JobQuestionAnswerModel> GetLstRecruitJobAnswer(int foreignerUserCode, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<JobQuestionAnswerModel>("SELECT * FROM RecruitJobQuestionAnswer WHERE " + Key + " ORDER BY JobQuestionAnswerCode",
                    new { foreignerUserCode, recruitJobCode }).ToList();
        }

        public JobQuestionAnswerModel GetRecruitJobAnswer(int foreignerUserCode, int questionTemplateCode, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<JobQuestionAnswerModel>("SELECT * FROM RecruitJobQuestionAnswer WHERE " + Key + " AND QuestionTemplateCode = @questionTemplateCode",
                    new { foreignerUserCode, questionTemplateCode, recruitJobCode });
        }

        private static bool Correct(string condition, object parameters)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<int>("SELECT COUNT(1) " + condition, parameters) > 0;
        }

        public bool IsClosedAnswerCorrect(int questionTemplateCode, int questionTemplateChoiceCode, int recruitJobCode) =>
            Correct("FROM QuestionTemplateChoice WHERE QuestionTemplateCode = @questionTemplateCode AND QuestionTemplateChoiceCode = @questionTemplateChoiceCode AND IsCorrect = 1",
                new { questionTemplateCode, questionTemplateChoiceCode });

        public bool IsNumRangeAnswerCorrect(int questionTemplateCode, int answer, int recruitJobCode) =>
            Correct("FROM QuestionTemplate WHERE QuestionTemplateCode = @questionTemplateCode AND @answer BETWEEN FromNumber AND ToNumber", new { questionTemplateCode, answer });

        public bool IsDateRangeAnswerCorrect(int questionTemplateCode, DateTime answer, int recruitJobCode) =>
            Correct("FROM QuestionTemplate WHERE QuestionTemplateCode = @questionTemplateCode AND @answer BETWEEN FromDate AND ToDate", new { questionTemplateCode, answer });

        public bool IsMultiChoiceAnswerCorrect(int questionTemplateCode, int questionTemplateChoiceCode, int recruitJobCode) =>
            IsClosedAnswerCorrect(questionTemplateCode, questionTemplateChoiceCode, recruitJobCode);

        /// <summary>Adds the answer, or replaces the candidate's earlier answer to the question; OperationResult is the rows written.</summary>
        public void Save(JobQuestionAnswerModel model)
        {
            using (var connection = Open())
            {
                OperationResult = connection.Execute("UPDATE RecruitJobQuestionAnswer SET QuestionTypeCode = @QuestionTypeCode, QuestionAnswer = @QuestionAnswer, IsTrue = @IsTrue, " +
                    "AnswerGrade = @AnswerGrade WHERE ForeignerUserCode = @ForeignerUserCode AND RecruitJobCode = @RecruitJobCode AND QuestionTemplateCode = @QuestionTemplateCode", model);
                if (OperationResult == 0)
                    OperationResult = connection.Execute("INSERT INTO RecruitJobQuestionAnswer (ForeignerUserCode, RecruitJobCode, QuestionTemplateCode, QuestionTypeCode, QuestionAnswer, IsTrue, AnswerGrade) " +
                        "VALUES (@ForeignerUserCode, @RecruitJobCode, @QuestionTemplateCode, @QuestionTypeCode, @QuestionAnswer, @IsTrue, @AnswerGrade)", model);
            }
        }

        public decimal GetRecruitJobAnswersTotalGradeForUser(int recruitJobCode, int foreignerUserCode)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<decimal>("SELECT ISNULL(SUM(AnswerGrade), 0) FROM RecruitJobQuestionAnswer WHERE " + Key, new { foreignerUserCode, recruitJobCode });
        }

        /// <summary>KillerStatus.Candidate when a killer question of the job (RecruitJobQuestion.IsKillerQuestion) has an answer not right, else Compatible.</summary>
        public byte KillerAnswerStatus(int recruitJobCode, int foreignerUserCode)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM RecruitJobQuestion q INNER JOIN RecruitJobQuestionAnswer a ON a.QuestionTemplateCode = q.QuestionTemplateCode " +
                    "AND a.RecruitJobCode = q.RecruitJobCode WHERE q.RecruitJobCode = @recruitJobCode AND a.ForeignerUserCode = @foreignerUserCode AND q.IsKillerQuestion = 1 " +
                    "AND ISNULL(a.IsTrue, 0) = 0", new { foreignerUserCode, recruitJobCode }) > 0 ? (byte)KillerStatus.Candidate : (byte)KillerStatus.Compatible;
        }
    }

    public interface IEndorsementService
    {
        EndorsementModel GetEndorsement(Languages language);
    }

    /// <summary>The endorsement a candidate accepts before submitting the answers (table Endorsement: its first row).</summary>
    public class EndorsementService : IEndorsementService
    {
        public EndorsementModel GetEndorsement(Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.QueryFirstOrDefault<EndorsementModel>("SELECT TOP 1 * FROM Endorsement ORDER BY EndorsementCode");
        }
    }
}
