using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class LoanRequestRepository
    {
        private string ReportSelect =>
            "SELECT l.LoanRequestId, l.EmployeeId, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            "e.LocationCode, l.RequestDate, l.RequestDateHijri, l.LoanAmount, l.NumberOfInstallments, l.Closed ";

        /// <summary>The loan request as its printed report shows it.</summary>
        public LoanRequestReportModel GetLoanRequestReportDetails(long loanRequestId, string appPath)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LoanRequestReportModel>(ReportSelect +
                    "FROM WF_LoanRequest l INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeId WHERE l.LoanRequestId = @loanRequestId",
                    new { loanRequestId }) ?? new LoanRequestReportModel { LoanRequestId = loanRequestId };
            }
        }

        /// <summary>
        /// The loan request with its signatures (the signed template): one row a signature, in step order; each signer's
        /// signature image is looked for as Signatures/&lt;user code&gt;.png under the application folder.
        /// </summary>
        public List<LoanRequestReportModel> GetLoanRequestReportWithSignature(long loanRequestId, string appPath)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<LoanRequestReportModel, int?, LoanRequestReportModel>(ReportSelect +
                    ", " + (LanguageId == Languages.Arabic ? "se.Arabic_Name" : "se.English_Name") + " AS SignerName, s.StepNumber, s.Approved, s.SignatureDate, s.SignatureComment, s.UserId " +
                    "FROM WF_LoanRequest l INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeId " +
                    "LEFT JOIN WF_LoanRequestSignature s ON s.LoanRequestId = l.LoanRequestId LEFT JOIN SecurityUser u ON u.SecurityUserCode = s.UserId " +
                    "LEFT JOIN Employee se ON se.EmployeeCode = u.EmployeeCode WHERE l.LoanRequestId = @loanRequestId ORDER BY s.StepNumber",
                    (row, userId) =>
                    {
                        if (userId.HasValue && !string.IsNullOrEmpty(appPath))
                            row.SignatureImagePath = Path.Combine(appPath, "Signatures", userId.Value + ".png");
                        return row;
                    },
                    new { loanRequestId }, splitOn: "UserId").ToList();
                return rows.Count > 0 ? rows : new List<LoanRequestReportModel> { new LoanRequestReportModel { LoanRequestId = loanRequestId } };
            }
        }
    }
}
