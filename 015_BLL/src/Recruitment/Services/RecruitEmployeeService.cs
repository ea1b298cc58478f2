using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    public interface IRecruitEmployeeService
    {
        int OperationResult { get; }
        RecruitEmployeeModel GetById(int recruitEmployeeCode, Languages language);
        RecruitEmployeeModel GetRecruitEmployeeByForeignerUser(int foreignerUserCode);
        bool CheckEmployeeExistByForeignerUser(int foreignerUserCode);
        int SaveAndGetId(RecruitEmployeeModel model);
    }

    /// <summary>
    /// The candidates' profiles (table RecruitEmployee, one row for each foreigner user): the name, e-mail, phone and photo
    /// are the foreigner user's (table ForeignerUser), the profile adds the country and the CV file.
    /// </summary>
    public class RecruitEmployeeService : IRecruitEmployeeService
    {
        private const string Select = "SELECT r.RecruitEmployeeCode, r.ForeignerUserCode, r.CountryCode, r.CVFilePath, f.Name, f.Arabic_Name, f.Email, f.PhoneNumber, f.PersonalPhoto " +
            "FROM RecruitEmployee r LEFT JOIN ForeignerUser f ON f.ForeignerUserCode = r.ForeignerUserCode ";

        public int OperationResult { get; private set; }

        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        public RecruitEmployeeModel GetById(int recruitEmployeeCode, Languages language)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<RecruitEmployeeModel>(Select + "WHERE r.RecruitEmployeeCode = @recruitEmployeeCode", new { recruitEmployeeCode });
        }

        public RecruitEmployeeModel GetRecruitEmployeeByForeignerUser(int foreignerUserCode)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<RecruitEmployeeModel>(Select + "WHERE r.ForeignerUserCode = @foreignerUserCode", new { foreignerUserCode });
        }

        public bool CheckEmployeeExistByForeignerUser(int foreignerUserCode) => GetRecruitEmployeeByForeignerUser(foreignerUserCode) != null;

        /// <summary>Adds the foreigner user's profile, or updates it when the user has one; gives its code (0 when nothing was written).</summary>
        public int SaveAndGetId(RecruitEmployeeModel model)
        {
            using (var connection = Open())
            {
                var code = connection.ExecuteScalar<int?>("SELECT RecruitEmployeeCode FROM RecruitEmployee WHERE ForeignerUserCode = @ForeignerUserCode", model);
                if (code.HasValue)
                {
                    model.RecruitEmployeeCode = code.Value;
                    OperationResult = connection.Execute("UPDATE RecruitEmployee SET CountryCode = @CountryCode, CVFilePath = @CVFilePath WHERE RecruitEmployeeCode = @RecruitEmployeeCode", model);
                }
                else
                {
                    code = connection.ExecuteScalar<int?>("INSERT INTO RecruitEmployee (ForeignerUserCode, CountryCode, CVFilePath) OUTPUT INSERTED.RecruitEmployeeCode " +
                        "VALUES (@ForeignerUserCode, @CountryCode, @CVFilePath)", model);
                    OperationResult = code.HasValue ? 1 : 0;
                }
                return OperationResult > 0 ? code.GetValueOrDefault() : 0;
            }
        }
    }

    /// <summary>A recruitment list that is read whole (for a drop-down) in the user's language.</summary>
    public interface IRecruitmentServiceWithQuickSearch<TModel>
    {
        List<TModel> GetAll(Languages language);
    }

    /// <summary>The visa statuses (table VisaStatus).</summary>
    public class VisaStatusService : RecruitmentListService, IRecruitmentServiceWithQuickSearch<VisaStatusModel>
    {
        public List<VisaStatusModel> GetAll(Languages language) => Query<VisaStatusModel>("VisaStatus", "VisaStatusCode");
    }
}
