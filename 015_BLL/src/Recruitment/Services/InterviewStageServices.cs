using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IPersonalInterviewStagesService
    {
        int OperationResult { get; }
        string GetPersonalInterviewStageName(int personalInterviewStageCode, Languages language);
        List<EvaluationParameterModel> GetEvaluationInterviewStage(Languages language, int? parameterTypeCode, int personalInterviewStageCode);
        void AddLstEvaluationInterview(List<EvaluationInterviewStageModel> evaluationInterviewStages, out List<int> evaluationInterviewStageCodes);
        List<EvaluationInterviewStageModel> GetByIdz(List<int> evaluationInterviewStageCodes);
        EvaluationInterviewStageModel GetEvaluationInterviewStageId(int evaluationInterviewStageCode);
        void RemoveEvaluationInterviewStage(int evaluationInterviewStageCode);
    }

    public interface IEvaluationParameterService
    {
        List<ParameterTypeModel> GetParameterType();
        List<EvaluationParameterModel> GetEvaluationParameterForInterviewStage(Languages language, int? parameterTypeCode, int personalInterviewStageCode);
    }

    /// <summary>
    /// The evaluation parameters of the interview stages (table EvaluationInterviewStage: one row for each parameter a stage
    /// evaluates), with the stage names (table PersonalInterviewStages). OperationResult is the rows the last write changed.
    /// </summary>
    public class PersonalInterviewStagesService : IPersonalInterviewStagesService
    {
        public int OperationResult { get; private set; }

        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        internal static string Name(Languages language, string alias) => alias + (language == Languages.Arabic ? ".Arabic_Name" : ".Name");

        public string GetPersonalInterviewStageName(int personalInterviewStageCode, Languages language)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<string>("SELECT " + Name(language, "s") + " FROM PersonalInterviewStages s WHERE s.PersonalInterviewStageCode = @personalInterviewStageCode",
                    new { personalInterviewStageCode });
        }

        /// <summary>The parameters the stage evaluates (of the parameter type, when one is given).</summary>
        public List<EvaluationParameterModel> GetEvaluationInterviewStage(Languages language, int? parameterTypeCode, int personalInterviewStageCode)
        {
            using (var connection = Open())
                return connection.Query<EvaluationParameterModel>("SELECT p.EvaluationParameterCode, p.Name, p.Arabic_Name, " + Name(language, "p") + " AS DisplayName, p.ParameterTypeCode, " +
                    "e.EvaluationInterviewStageCode FROM EvaluationInterviewStage e INNER JOIN EvaluationParameter p ON p.EvaluationParameterCode = e.EvaluationParameterCode " +
                    "WHERE e.PersonalInterviewStageCode = @personalInterviewStageCode AND (@parameterTypeCode IS NULL OR p.ParameterTypeCode = @parameterTypeCode) " +
                    "ORDER BY e.EvaluationInterviewStageCode", new { parameterTypeCode, personalInterviewStageCode }).ToList();
        }

        /// <summary>Adds the rows in one transaction; the codes they got come back in order.</summary>
        public void AddLstEvaluationInterview(List<EvaluationInterviewStageModel> evaluationInterviewStages, out List<int> evaluationInterviewStageCodes)
        {
            evaluationInterviewStageCodes = new List<int>();
            OperationResult = 0;
            using (var connection = Open())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var stage in evaluationInterviewStages ?? new List<EvaluationInterviewStageModel>())
                    {
                        var code = connection.ExecuteScalar<int>("INSERT INTO EvaluationInterviewStage (PersonalInterviewStageCode, EvaluationParameterCode) " +
                            "OUTPUT INSERTED.EvaluationInterviewStageCode VALUES (@PersonalInterviewStageCode, @EvaluationParameterCode)", stage, transaction);
                        stage.EvaluationInterviewStageCode = code;
                        evaluationInterviewStageCodes.Add(code);
                    }
                    transaction.Commit();
                    OperationResult = evaluationInterviewStageCodes.Count;
                }
            }
        }

        public List<EvaluationInterviewStageModel> GetByIdz(List<int> evaluationInterviewStageCodes)
        {
            using (var connection = Open())
                return connection.Query<EvaluationInterviewStageModel>("SELECT * FROM EvaluationInterviewStage WHERE EvaluationInterviewStageCode IN @evaluationInterviewStageCodes",
                    new { evaluationInterviewStageCodes }).ToList();
        }

        public EvaluationInterviewStageModel GetEvaluationInterviewStageId(int evaluationInterviewStageCode)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<EvaluationInterviewStageModel>("SELECT * FROM EvaluationInterviewStage WHERE EvaluationInterviewStageCode = @evaluationInterviewStageCode",
                    new { evaluationInterviewStageCode });
        }

        public void RemoveEvaluationInterviewStage(int evaluationInterviewStageCode)
        {
            using (var connection = Open())
                OperationResult = connection.Execute("DELETE FROM EvaluationInterviewStage WHERE EvaluationInterviewStageCode = @evaluationInterviewStageCode", new { evaluationInterviewStageCode });
        }
    }

    /// <summary>The evaluation parameters (table EvaluationParameter) and their types (table ParameterType).</summary>
    public class EvaluationParameterService : IEvaluationParameterService
    {
        public List<ParameterTypeModel> GetParameterType()
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<ParameterTypeModel>("SELECT t.ParameterTypeCode, t.Name, t.Arabic_Name, " + PersonalInterviewStagesService.Name(AppBranchProperties.CurrentLanguage, "t") +
                    " AS DisplayName FROM ParameterType t ORDER BY t.ParameterTypeCode").ToList();
        }

        /// <summary>The parameters (of the type, when one is given) that the stage does not evaluate yet: the ones that can be added to it.</summary>
        public List<EvaluationParameterModel> GetEvaluationParameterForInterviewStage(Languages language, int? parameterTypeCode, int personalInterviewStageCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<EvaluationParameterModel>("SELECT p.EvaluationParameterCode, p.Name, p.Arabic_Name, " + PersonalInterviewStagesService.Name(language, "p") + " AS DisplayName, p.ParameterTypeCode " +
                    "FROM EvaluationParameter p WHERE (@parameterTypeCode IS NULL OR p.ParameterTypeCode = @parameterTypeCode) AND NOT EXISTS (SELECT 1 FROM EvaluationInterviewStage e " +
                    "WHERE e.PersonalInterviewStageCode = @personalInterviewStageCode AND e.EvaluationParameterCode = p.EvaluationParameterCode) ORDER BY p.EvaluationParameterCode",
                    new { parameterTypeCode, personalInterviewStageCode }).ToList();
        }
    }
}
