using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeTrainingService
    {
        int OperationResult { get; }
        List<RecruitEmployeeTrainingModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeTrainingModel GetById(int id, Languages language);
        void Save(RecruitEmployeeTrainingModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's trainings (table RecruitEmployeeTraining).</summary>
    public class RecruitEmployeeTrainingService : RecruitEmployeeSectionService<RecruitEmployeeTrainingModel>, IRecruitEmployeeTrainingService
    {
        public RecruitEmployeeTrainingService()
            : base("RecruitEmployeeTraining", "RecruitEmployeeTrainingCode", "RecruitEmployeeCode", "CertificateFilePath")
        {
        }
    }
}
