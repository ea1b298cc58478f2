using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The loan request screen (LoanRequestController): list, save, cancel, delete and the loan type rules' counts, over
    /// WF_LoanRequest / WF_LoanRequestSplitDetail / WF_LoanRequestSignature / WF_LoanType (LoanCategoryCode 2 monthly, 3 annual).
    /// A request that counts is an original request (MainType 0) that was not refused and is not cancelled (no approved cancel request names it).
    /// </summary>
    public partial class LoanRequestRepository
    {
        private const string Counted =
            "l.MainType = 0 AND l.DepartmentApproval <> @rejected AND NOT EXISTS (SELECT 1 FROM WF_LoanRequest c WHERE c.CancelRequestNumber = l.LoanRequestId " +
            "AND c.MainType <> 0 AND c.DepartmentApproval = @approved) ";

        /// <summary>The requests the user added or made for the user's own employee, newest first, a page of them.</summary>
        public PagingResult<LoanRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<LoanRequestModel>(SelectRequest +
                    "WHERE (l.RecordAddBy = @userId OR l.EmployeeId = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR l.EmployeeId = @employeeId) AND (@mainType IS NULL OR l.MainType = @mainType) ORDER BY l.LoanRequestId DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<LoanRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The request with its split parts, signatures and track name.</summary>
        public LoanRequestModel GetDetailsById(long loanRequestId)
        {
            var model = GetById(loanRequestId);
            if (model == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
            {
                model.TrackName = connection.QueryFirstOrDefault<string>(
                    "SELECT " + (LanguageId == Languages.Arabic ? "TrackName" : "TrackNameEn") + " FROM WF_Track WHERE TrackId = @TrackCode", new { model.TrackCode });
            }
            return model;
        }

        /// <summary>The request's own row (for the audit log).</summary>
        public LoanRequestModel GetByIdForlogData(long loanRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LoanRequestModel>(SelectRequest + "WHERE l.LoanRequestId = @loanRequestId", new { loanRequestId });
            }
        }

        public List<LoanRequestSplitDetailModel> GetLoanRequestSplitDetail(long loanRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanRequestSplitDetailModel>(
                    "SELECT LoanRequestSplitDetailCode, LoanPercentage, Period, PYear, IsInstallment, InstallmentsCount, CalculateNumber " +
                    "FROM WF_LoanRequestSplitDetail WHERE LoanRequestId = @loanRequestId ORDER BY LoanRequestSplitDetailCode", new { loanRequestId }).ToList();
            }
        }

        /// <summary>The employee's original requests that count (not refused, not cancelled).</summary>
        public List<LoanRequestModel> GetEmployeeLoanRequests(int employeeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanRequestModel>(SelectRequest + "WHERE l.EmployeeId = @employeeId AND " + Counted + "ORDER BY l.RequestDate",
                    new { employeeId, rejected = (byte)RequestSignatureReply.Rejected, approved = (byte)RequestSignatureReply.Approved }).ToList();
            }
        }

        /// <summary>True when another request of the same loan type is still in its track (not approved yet, not closed).</summary>
        public bool CheckDuplicateLoanRequest(LoanRequestModel loanRequest, List<LoanRequestModel> employeeLoanRequests)
        {
            return (employeeLoanRequests ?? new List<LoanRequestModel>()).Any(r => r.LoanRequestId != loanRequest.LoanRequestId
                && r.LoanTypeCode == loanRequest.LoanTypeCode && !r.Closed && r.DepartmentApproval == (byte)RequestSignatureReply.None);
        }

        private int CountByCategory(int employeeId, int loanCategoryCode, DateTime from, DateTime to, long? exceptId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(*) FROM WF_LoanRequest l INNER JOIN WF_LoanType t ON t.LoanTypeCode = l.LoanTypeCode WHERE l.EmployeeId = @employeeId " +
                    "AND t.LoanCategoryCode = @loanCategoryCode AND l.RequestDate >= @from AND l.RequestDate < @to AND (@exceptId IS NULL OR l.LoanRequestId <> @exceptId) AND " + Counted,
                    new { employeeId, loanCategoryCode, from, to, exceptId, rejected = (byte)RequestSignatureReply.Rejected, approved = (byte)RequestSignatureReply.Approved });
            }
        }

        /// <summary>The employee's monthly loans (category 2) asked for in the month of requestDate, the request itself left out.</summary>
        public int GetEmployeeLoanMonthlyRequestPerMonth(int employeeId, DateTime requestDate, long? loanRequestId)
        {
            var from = new DateTime(requestDate.Year, requestDate.Month, 1);
            return CountByCategory(employeeId, 2, from, from.AddMonths(1), loanRequestId);
        }

        /// <summary>The employee's monthly loans (category 2) asked for in the year of requestDate.</summary>
        public int GetEmployeeLoanMonthlyRequestPerYear(int employeeId, DateTime requestDate)
        {
            var from = new DateTime(requestDate.Year, 1, 1);
            return CountByCategory(employeeId, 2, from, from.AddYears(1), null);
        }

        /// <summary>The employee's annual loans (category 3) asked for in the year of the request, the request itself left out.</summary>
        public int GetEmployeeLoanAnnualRequestPerYear(LoanRequestModel loanRequest)
        {
            var from = new DateTime(loanRequest.RequestDate.Year, 1, 1);
            return CountByCategory(loanRequest.EmployeeId, 3, from, from.AddYears(1), loanRequest.LoanRequestId);
        }

        /// <summary>The loans of this year the employee stands guarantor for.</summary>
        public int GetGuaranteeLoanAnnualCountPerYear(int guarantorCode)
        {
            var from = new DateTime(DateTime.Today.Year, 1, 1);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(*) FROM WF_LoanRequest l WHERE l.GuarantorCode = @guarantorCode AND l.RequestDate >= @from AND l.RequestDate < @to AND " + Counted,
                    new { guarantorCode, from, to = from.AddYears(1), rejected = (byte)RequestSignatureReply.Rejected, approved = (byte)RequestSignatureReply.Approved });
            }
        }

        /// <summary>
        /// True when the employee stands guarantor for a loan still being repaid on the given date: one whose last installment month
        /// (its deduction start Period/PYear, else its request month, plus NumberOfInstallments months) is not past.
        /// </summary>
        public bool EmployeeIsGuarantee(long? loanRequestId, int employeeId, DateTime requestDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(*) FROM WF_LoanRequest l WHERE l.GuarantorCode = @employeeId AND (@loanRequestId IS NULL OR l.LoanRequestId <> @loanRequestId) " +
                    "AND DATEADD(month, l.NumberOfInstallments, DATEFROMPARTS(COALESCE(l.PYear, YEAR(l.RequestDate)), COALESCE(l.Period, MONTH(l.RequestDate)), 1)) > @requestDate AND " + Counted,
                    new { employeeId, loanRequestId, requestDate, rejected = (byte)RequestSignatureReply.Rejected, approved = (byte)RequestSignatureReply.Approved }) > 0;
            }
        }

        /// <summary>
        /// True when the loan type may not be asked for again yet: its last counted request of the employee exists and the type never
        /// repeats, or repeatNumber months (AfterMonths) / years (AfterYears) have not passed since it (dateToValid: the first allowed date).
        /// </summary>
        public bool CheckEmployeeHaveRepeatLoan(int repeatLoan, int? repeatNumber, LoanRequestModel loanRequest, out DateTime? dateToValid)
        {
            dateToValid = null;
            DateTime? last;
            using (var connection = new SqlConnection(ConnectionString))
            {
                last = connection.ExecuteScalar<DateTime?>(
                    "SELECT MAX(l.RequestDate) FROM WF_LoanRequest l WHERE l.EmployeeId = @EmployeeId AND l.LoanTypeCode = @LoanTypeCode " +
                    "AND (@LoanRequestId IS NULL OR l.LoanRequestId <> @LoanRequestId) AND " + Counted,
                    new { loanRequest.EmployeeId, loanRequest.LoanTypeCode, loanRequest.LoanRequestId, rejected = (byte)RequestSignatureReply.Rejected, approved = (byte)RequestSignatureReply.Approved });
            }
            if (last == null)
                return false;
            switch ((RepeatLoanModel)repeatLoan)
            {
                case RepeatLoanModel.NeverRepeat:
                    return true;
                case RepeatLoanModel.AfterMonths:
                    dateToValid = last.Value.AddMonths(repeatNumber.GetValueOrDefault());
                    break;
                case RepeatLoanModel.AfterYears:
                    dateToValid = last.Value.AddYears(repeatNumber.GetValueOrDefault());
                    break;
                default:
                    return false;
            }
            return loanRequest.RequestDate.Date < dateToValid.Value.Date;
        }

        private const string RequestColumns =
            "EmployeeId, LoanTypeCode, LoanAmount, LoanArabicAmount, LoanEnglishAmount, NumberOfInstallments, Period, PYear, GuarantorCode, LoanBandCode, RequestReason, " +
            "RequestDate, RequestDateHijri, TrackCode, MainType, CancelRequestNumber, DepartmentApproval, HRApproval, RequesStatus, Closed, RecordAddBy, RecordAddDate, AddDateHijri";

        private static void SaveSplits(SqlConnection connection, LoanRequestModel loanRequest)
        {
            connection.Execute("DELETE FROM WF_LoanRequestSplitDetail WHERE LoanRequestId = @LoanRequestId", new { loanRequest.LoanRequestId });
            foreach (var split in loanRequest.LoanRequestSplitDetail ?? new List<LoanRequestSplitDetailModel>())
                connection.Execute(
                    "INSERT INTO WF_LoanRequestSplitDetail (LoanRequestId, LoanPercentage, Period, PYear, IsInstallment, InstallmentsCount, CalculateNumber) " +
                    "VALUES (@LoanRequestId, @LoanPercentage, @Period, @PYear, @IsInstallment, @InstallmentsCount, @CalculateNumber)",
                    new { loanRequest.LoanRequestId, split.LoanPercentage, split.Period, split.PYear, split.IsInstallment, split.InstallmentsCount, split.CalculateNumber });
        }

        /// <summary>Inserts the request and its split parts; returns its id (OperationResult 1, or 0 when nothing was written).</summary>
        public long Add(LoanRequestModel loanRequest)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<long?>("INSERT INTO WF_LoanRequest (" + RequestColumns + ") OUTPUT INSERTED.LoanRequestId VALUES (@" +
                    RequestColumns.Replace(", ", ", @") + ")", loanRequest);
                OperationResult = id.HasValue ? 1 : 0;
                if (id.HasValue)
                {
                    loanRequest.LoanRequestId = id;
                    SaveSplits(connection, loanRequest);
                }
                return id.GetValueOrDefault();
            }
        }

        /// <summary>Updates the request's fields and replaces its split parts (OperationResult: rows updated).</summary>
        public void Edit(LoanRequestModel loanRequest)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_LoanRequest SET " +
                    string.Join(", ", RequestColumns.Split(new[] { ", " }, StringSplitOptions.None).Select(c => c + " = @" + c)) +
                    " WHERE LoanRequestId = @LoanRequestId", loanRequest);
                if (OperationResult > 0)
                    SaveSplits(connection, loanRequest);
            }
        }

        /// <summary>Adds the cancel request (MainType 1, CancelRequestNumber the cancelled one) with the cancelled request's split parts; returns its id.</summary>
        public long CancelLoan(LoanRequestModel loanRequest) => Add(loanRequest);

        /// <summary>Deletes the request with its split parts and signatures (OperationResult: request rows deleted).</summary>
        public void Delete(long loanRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_LoanRequestSplitDetail WHERE LoanRequestId = @loanRequestId", new { loanRequestId });
                connection.Execute("DELETE FROM WF_LoanRequestSignature WHERE LoanRequestId = @loanRequestId", new { loanRequestId });
                OperationResult = connection.Execute("DELETE FROM WF_LoanRequest WHERE LoanRequestId = @loanRequestId", new { loanRequestId });
            }
        }

        /// <summary>Deletes the request's signatures (an edited request goes through its track again).</summary>
        public void DeleteRequestSig(long loanRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_LoanRequestSignature WHERE LoanRequestId = @loanRequestId", new { loanRequestId });
            }
        }
    }
}
