using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeEducationService
    {
        int OperationResult { get; }
        List<RecruitEmployeeEducationModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeEducationModel GetById(int id, Languages language);
        void Save(RecruitEmployeeEducationModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's educations (table RecruitEmployeeEducation).</summary>
    public class RecruitEmployeeEducationService : RecruitEmployeeSectionService<RecruitEmployeeEducationModel>, IRecruitEmployeeEducationService
    {
        public RecruitEmployeeEducationService()
            : base("RecruitEmployeeEducation", "RecruitEmployeeEducationCode", "RecruitEmployeeCode", "TillNow", "GraduationDate", "CertificateFilePath")
        {
        }
    }
}
