using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeSkillService
    {
        int OperationResult { get; }
        List<RecruitEmployeeSkillModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeSkillModel GetById(int id, Languages language);
        void Save(RecruitEmployeeSkillModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's skills (table RecruitEmployeeSkill).</summary>
    public class RecruitEmployeeSkillService : RecruitEmployeeSectionService<RecruitEmployeeSkillModel>, IRecruitEmployeeSkillService
    {
        public RecruitEmployeeSkillService()
            : base("RecruitEmployeeSkill", "RecruitEmployeeSkillCode", "RecruitEmployeeCode", "SkillTypeCode", "SkillLevelCode")
        {
        }
    }
}
