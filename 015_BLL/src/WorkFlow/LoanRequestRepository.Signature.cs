using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class LoanRequestRepository
    {
        private string SelectRequest =>
            "SELECT l.LoanRequestId, l.EmployeeId, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, l.LoanTypeCode, " +
            (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS LoanType, l.LoanAmount, l.LoanArabicAmount, l.LoanEnglishAmount, l.NumberOfInstallments, l.Period, l.PYear, l.GuarantorCode, " +
            "l.LoanBandCode, l.RequestReason, l.RequestDate, l.RequestDateHijri, l.TrackCode, l.MainType, l.CancelRequestNumber, l.DepartmentApproval, l.HRApproval, " +
            "l.RequesStatus, l.Closed, l.RecordAddBy, l.RecordAddDate, l.AddDateHijri " +
            "FROM WF_LoanRequest l LEFT JOIN Employee e ON e.EmployeeCode = l.EmployeeId LEFT JOIN WF_LoanType t ON t.LoanTypeCode = l.LoanTypeCode ";

        /// <summary>The loan requests with their split parts and signatures.</summary>
        private List<LoanRequestModel> GetWithDetails(List<long> loanRequestIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var requests = connection.Query<LoanRequestModel>(SelectRequest + "WHERE l.LoanRequestId IN @loanRequestIds", new { loanRequestIds }).ToList();
                if (requests.Count == 0)
                    return requests;
                var splits = connection.Query<LoanRequestSplitDetailModel, long, Tuple<long, LoanRequestSplitDetailModel>>(
                    "SELECT LoanRequestSplitDetailCode, LoanPercentage, Period, PYear, IsInstallment, InstallmentsCount, CalculateNumber, LoanRequestId " +
                    "FROM WF_LoanRequestSplitDetail WHERE LoanRequestId IN @loanRequestIds ORDER BY LoanRequestSplitDetailCode",
                    (split, id) => Tuple.Create(id, split), new { loanRequestIds }, splitOn: "LoanRequestId").ToList();
                var signatures = new LoanRequestSignatureRepository(ConnectionString, LanguageId).GetAllByIdz(loanRequestIds);
                foreach (var request in requests)
                {
                    request.LoanRequestSplitDetail = splits.Where(s => s.Item1 == request.LoanRequestId).Select(s => s.Item2).ToList();
                    request.LoanRequestSignatures = signatures.Where(s => s.LoanRequestId == request.LoanRequestId).ToList();
                    request.HaveAnyApproval = request.LoanRequestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
                }

                return requests;
            }
        }

        public LoanRequestModel GetById(long loanRequestId) => GetWithDetails(new List<long> { loanRequestId }).FirstOrDefault();

        public LoanRequestModel GetLoanRequestWithSigById(long loanRequestId) => GetById(loanRequestId);

        public List<LoanRequestModel> GetRequestWithSignByRequestIdz(List<long> loanRequestIds) => GetWithDetails(loanRequestIds);

        /// <summary>
        /// The employee's salary the loan type is measured against: the sum of the employee's amounts (EmployeeSalary) of the
        /// salary items the loan type's first detail row lists (WF_LoanTypeDetials.SalaryItems, comma-separated band codes).
        /// </summary>
        public decimal GetTotalSalaryForEmployee(int employeeId, int loanTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                string items = connection.QueryFirstOrDefault<string>(
                    "SELECT TOP 1 SalaryItems FROM WF_LoanTypeDetials WHERE LoanTypeCode = @loanTypeCode ORDER BY LoanTypeDetialsCode", new { loanTypeCode });
                var bandCodes = (items ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.TryParse(s.Trim(), out int code) ? code : (int?)null).Where(c => c.HasValue).Select(c => c.Value).ToList();
                if (bandCodes.Count == 0)
                    return 0;
                return connection.ExecuteScalar<decimal?>("SELECT SUM(ItemValue) FROM EmployeeBasis WHERE EmployeeCode = @employeeId AND BandCode IN @bandCodes",
                    new { employeeId, bandCodes }) ?? 0;
            }
        }
    }
}
