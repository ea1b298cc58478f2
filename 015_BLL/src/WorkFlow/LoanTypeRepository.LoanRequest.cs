using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The loan types as the loan request screen reads them: WF_LoanType (LoanTypeCode, Name, Arabic_Name, LoanCategoryCode,
    /// IsSplitLoan, LoanBandCode), its rules WF_LoanTypeDetials and its split parts WF_LoanTypeSplit.</summary>
    public partial class LoanTypeRepository
    {
        private const string SelectType = "SELECT LoanTypeCode, LoanCategoryCode, IsSplitLoan, LoanBandCode FROM WF_LoanType ";

        /// <summary>The loan types for the screen's drop-down.</summary>
        public List<LookupModel> GetLoanTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT LoanTypeCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName, Arabic_Name AS LookupNameAr FROM WF_LoanType ORDER BY LoanTypeCode").ToList();
            }
        }

        /// <summary>The loan type's own row.</summary>
        public LoanTypeModel GetByLoanTypeById(int loanTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LoanTypeModel>(SelectType + "WHERE LoanTypeCode = @loanTypeCode", new { loanTypeCode });
            }
        }

        /// <summary>The loan type's rules (its first WF_LoanTypeDetials row).</summary>
        public LoanTypeDetialsModel GetLoanTypeDetials(int loanTypeCode) => GetDetials(loanTypeCode).FirstOrDefault();

        private List<LoanTypeDetialsModel> GetDetials(int loanTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanTypeDetialsModel>("SELECT * FROM WF_LoanTypeDetials WHERE LoanTypeCode = @loanTypeCode ORDER BY LoanTypeDetialsCode",
                    new { loanTypeCode }).ToList();
            }
        }

        public List<LoanTypeSplitModel> GetLoanTypeSplit(int loanTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanTypeSplitModel>(
                    "SELECT LoanTypeSplitCode, LoanPercentage, CalculateNumber, IsInstallment, MaxInstallmentsCount FROM WF_LoanTypeSplit WHERE LoanTypeCode = @loanTypeCode " +
                    "ORDER BY LoanTypeSplitCode", new { loanTypeCode }).ToList();
            }
        }

        /// <summary>The loan type with its rules and split parts.</summary>
        public LoanTypeModel GetById(int loanTypeCode)
        {
            var model = GetByLoanTypeById(loanTypeCode);
            if (model == null)
                return null;
            model.LoanTypeDetialsNavigation = GetDetials(loanTypeCode);
            model.LoanTypeDetialNavigation = model.LoanTypeDetialsNavigation.FirstOrDefault();
            model.LoanTypeSplitNavigation = GetLoanTypeSplit(loanTypeCode);
            return model;
        }
    }
}
