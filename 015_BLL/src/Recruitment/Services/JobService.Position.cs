using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public partial interface IJobService
    {
        List<JobModel> GetNotOnlineJobs(Languages language);
        List<JobModel> GetNotOnlineJobsByRecruitEmployee(Languages language, int recruitEmployeeCode);
    }

    /// <summary>The positions (table Position) that no recruit job declares (RecruitJob.PositionCode): the ones a candidate may ask for.</summary>
    public partial class JobService
    {
        private static string NotOnline(Languages language) =>
            "SELECT p.PositionCode, p.Name, p.Arabic_Name, " + PersonalInterviewStagesService.Name(language, "p") + " AS DisplayName FROM Position p " +
            "WHERE NOT EXISTS (SELECT 1 FROM RecruitJob j WHERE j.PositionCode = p.PositionCode) ";

        public List<JobModel> GetNotOnlineJobs(Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<JobModel>(NotOnline(language) + "ORDER BY DisplayName").ToList();
        }

        /// <summary>The undeclared positions the candidate has not chosen yet.</summary>
        public List<JobModel> GetNotOnlineJobsByRecruitEmployee(Languages language, int recruitEmployeeCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.Query<JobModel>(NotOnline(language) + "AND NOT EXISTS (SELECT 1 FROM RecruitEmployeeUndeclaredPosition u " +
                    "WHERE u.PositionCode = p.PositionCode AND u.RecruitEmployeeCode = @recruitEmployeeCode) ORDER BY DisplayName", new { recruitEmployeeCode }).ToList();
        }
    }
}
