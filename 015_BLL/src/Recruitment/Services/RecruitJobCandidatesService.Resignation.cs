using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using ERPWeb.Helper;
using Dapper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public partial interface IRecruitJobCandidatesService
    {
        List<JobOfferModel> GetJobOffer(Languages language, int? recruitJobCode, int foreignerUserCode);
        RecruitEmployeeModel GetCandidateNameAndEmail(int foreignerUserCode);
    }

    public partial class RecruitJobCandidatesService
    {
        /// <summary>The offers made to the candidate for the job, oldest first.</summary>
        public List<JobOfferModel> GetJobOffer(Languages language, int? recruitJobCode, int foreignerUserCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<JobOfferModel>(
                    "SELECT * FROM Rec_JobOffer WHERE ForeignerUserCode = @foreignerUserCode AND (@recruitJobCode IS NULL OR RecruitJobCode = @recruitJobCode) ORDER BY JobOfferCode",
                    new { recruitJobCode, foreignerUserCode }).ToList();
            }
        }

        /// <summary>The candidate's names and e-mail (table ForeignerUser).</summary>
        public RecruitEmployeeModel GetCandidateNameAndEmail(int foreignerUserCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<RecruitEmployeeModel>(
                    "SELECT Name, Arabic_Name, Email FROM ForeignerUser WHERE ForeignerUserCode = @foreignerUserCode", new { foreignerUserCode })
                    ?? new RecruitEmployeeModel();
            }
        }
    }
}
