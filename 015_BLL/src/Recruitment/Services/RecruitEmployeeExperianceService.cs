using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeExperianceService
    {
        int OperationResult { get; }
        List<RecruitEmployeeExperianceModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeExperianceModel GetById(int id, Languages language);
        void Save(RecruitEmployeeExperianceModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's experiances (table RecruitEmployeeExperiance).</summary>
    public class RecruitEmployeeExperianceService : RecruitEmployeeSectionService<RecruitEmployeeExperianceModel>, IRecruitEmployeeExperianceService
    {
        public RecruitEmployeeExperianceService()
            : base("RecruitEmployeeExperiance", "RecruitEmployeeExperianceCode", "RecruitEmployeeCode", "JobCode", "CompanyDomainCode", "CompanySizeCode")
        {
        }
    }
}
