using System.Collections.Generic;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeContactService
    {
        int OperationResult { get; }
        List<RecruitEmployeeContactModel> GetAll(Languages language, int employeeCode);
        RecruitEmployeeContactModel GetById(int id, Languages language);
        void Save(RecruitEmployeeContactModel model);
        void Remove(int id);
    }

    /// <summary>
    /// The candidate's contacts (table RecruitEmployeeContact). One contact of a type is the default: saving a default contact
    /// takes the default off the candidate's other contacts of that type, and OperationResult is then -1.
    /// </summary>
    public class RecruitEmployeeContactService : RecruitEmployeeSectionService<RecruitEmployeeContactModel>, IRecruitEmployeeContactService
    {
        public RecruitEmployeeContactService()
            : base("RecruitEmployeeContact", "RecruitEmployeeContactCode", "RecruitEmployeeCode", "ContactTypeCode", "ContactValue", "IsDefault")
        {
        }

        public override void Save(RecruitEmployeeContactModel model)
        {
            base.Save(model);
            if (OperationResult <= 0 || !model.IsDefault)
                return;
            using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                var changed = Dapper.SqlMapper.Execute(connection, "UPDATE RecruitEmployeeContact SET IsDefault = 0 WHERE RecruitEmployeeCode = @RecruitEmployeeCode " +
                    "AND ContactTypeCode = @ContactTypeCode AND RecruitEmployeeContactCode <> @RecruitEmployeeContactCode AND IsDefault = 1", model);
                if (changed > 0)
                    OperationResult = -1;
            }
        }
    }
}
