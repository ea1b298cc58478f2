using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public partial interface IRecruitJobService
    {
        RecruitJobModel GetById(int recruitJobCode, Languages language);
        List<RecruitJobOfferParameterModel> GetJobOfferParameters(int recruitJobCode, Languages language);
        string GetJobName(int recruitJobCode, Languages language);
    }

    public partial class RecruitJobService
    {
        public RecruitJobModel GetById(int recruitJobCode, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<RecruitJobModel>("SELECT * FROM RecruitJob WHERE RecruitJobCode = @recruitJobCode", new { recruitJobCode });
            }
        }

        /// <summary>The offer parameters the job defines (table RecruitJobOfferParameter), in step order.</summary>
        public List<RecruitJobOfferParameterModel> GetJobOfferParameters(int recruitJobCode, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<RecruitJobOfferParameterModel>(
                    "SELECT JobOfferParameterCode, Name, Arabic_Name, ParameterType, StepNumber FROM RecruitJobOfferParameter WHERE RecruitJobCode = @recruitJobCode ORDER BY StepNumber",
                    new { recruitJobCode }).ToList();
            }
        }

        /// <summary>The job's name in the language asked (the name of its position).</summary>
        public string GetJobName(int recruitJobCode, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.ExecuteScalar<string>(
                    "SELECT " + (language == Languages.Arabic ? "p.Arabic_Name" : "p.Name") + " FROM RecruitJob j LEFT JOIN Position p ON p.PositionCode = j.PositionCode WHERE j.RecruitJobCode = @recruitJobCode",
                    new { recruitJobCode });
            }
        }
    }
}
