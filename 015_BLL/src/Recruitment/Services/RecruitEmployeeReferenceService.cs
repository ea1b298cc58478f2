using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeReferenceService
    {
        int OperationResult { get; }
        List<RecruitEmployeeReferenceModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeReferenceModel GetById(int id, Languages language);
        void Save(RecruitEmployeeReferenceModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's references (table RecruitEmployeeReference).</summary>
    public class RecruitEmployeeReferenceService : RecruitEmployeeSectionService<RecruitEmployeeReferenceModel>, IRecruitEmployeeReferenceService
    {
        public RecruitEmployeeReferenceService()
            : base("RecruitEmployeeReference", "RecruitEmployeeReferenceCode", "RecruitEmployeeCode", "PhoneNumber")
        {
        }
    }
}
