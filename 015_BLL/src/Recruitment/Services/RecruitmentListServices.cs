using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface ICompanyDomainService
    {
        List<CompanyDomainModel> GetAll(Languages language);
    }

    public interface ICompanySizeService
    {
        List<CompanySizeModel> GetAllDetial(Languages language);
    }

    public partial interface IJobService
    {
        List<JobModel> GetAll(Languages language);
    }

    /// <summary>The rows of one recruitment list table of the signed-in branch's database, in code order.</summary>
    public abstract class RecruitmentListService
    {
        protected static List<T> Query<T>(string table, string code)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<T>("SELECT * FROM [" + table + "] ORDER BY [" + code + "]").ToList();
            }
        }
    }

    /// <summary>The company domains a candidate's experience is in (table CompanyDomain).</summary>
    public class CompanyDomainService : RecruitmentListService, ICompanyDomainService
    {
        public List<CompanyDomainModel> GetAll(Languages language) => Query<CompanyDomainModel>("CompanyDomain", "CompanyDomainCode");
    }

    /// <summary>The company sizes (table CompanySize).</summary>
    public class CompanySizeService : RecruitmentListService, ICompanySizeService
    {
        public List<CompanySizeModel> GetAllDetial(Languages language) => Query<CompanySizeModel>("CompanySize", "CompanySizeCode");
    }

    /// <summary>The jobs (positions) candidates apply for and name in their experience (table Job).</summary>
    public partial class JobService : RecruitmentListService, IJobService
    {
        public List<JobModel> GetAll(Languages language) => Query<JobModel>("Job", "JobCode");
    }
}
