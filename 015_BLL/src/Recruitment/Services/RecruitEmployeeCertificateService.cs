using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeCertificateService
    {
        int OperationResult { get; }
        List<RecruitEmployeeCertificateModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeCertificateModel GetById(int id, Languages language);
        void Save(RecruitEmployeeCertificateModel model);
        void Remove(int id);
    }

    /// <summary>The candidate's certificates (table RecruitEmployeeCertificate).</summary>
    public class RecruitEmployeeCertificateService : RecruitEmployeeSectionService<RecruitEmployeeCertificateModel>, IRecruitEmployeeCertificateService
    {
        public RecruitEmployeeCertificateService()
            : base("RecruitEmployeeCertificate", "RecruitEmployeeCertificateCode", "RecruitEmployeeCode", "CertificateFilePath")
        {
        }
    }
}
