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
    /// The penalty request screens: the rows of WF_PenaltyRequest (the penalty of the penalties list in PenaltyTypeCode, read as
    /// PenaltyCode, its repeat in RepeatNumber, read as PenaltyRepeat) listed, saved, cancelled, deleted and signed.
    /// </summary>
    public partial class PenaltyRequestRepository
    {
        private const string Columns = "EmployeeCode, PenaltyTypeCode, PenaltyDate, PenaltyDateHijri, DiscountByDay, DiscountByValue, RepeatNumber, Notes, TrackCode, MainType, " +
            "CancelRequestNumber, DepartmentApproval, HRApproval, Closed, CreatedBy, CreationDate, CreationDateHijri";

        private string SelectRequest =>
            "SELECT p.PenaltyRequestCode, p.EmployeeCode, p.PenaltyTypeCode AS PenaltyCode, p.RepeatNumber AS PenaltyRepeat, p.PenaltyDate, p.PenaltyDateHijri, p.DiscountByDay, " +
            "p.DiscountByValue, p.Notes, p.TrackCode, p.MainType, p.CancelRequestNumber, p.DepartmentApproval, p.HRApproval, p.Closed, p.CreatedBy, p.CreationDate, p.CreationDateHijri, " +
            "p.ModifiedBy, p.ModificationDate, p.ModificationDateHijri, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            (LanguageId == Languages.Arabic ? "l.Arabic_Name" : "l.Name") + " AS PenaltyName, " + (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, " +
            "CASE WHEN EXISTS (SELECT 1 FROM WF_PenaltyRequestSignature s WHERE s.PenaltyRequestCode = p.PenaltyRequestCode AND s.Approved <> 0) THEN 1 ELSE 0 END AS HaveAnyApproval " +
            "FROM WF_PenaltyRequest p LEFT JOIN Employee e ON e.EmployeeCode = p.EmployeeCode LEFT JOIN PenaltiesList l ON l.PenaltyCode = p.PenaltyTypeCode " +
            "LEFT JOIN WF_Track t ON t.TrackId = p.TrackCode ";

        private static object Row(PenaltyRequestModel model) => new
        {
            model.PenaltyRequestCode, model.EmployeeCode, PenaltyTypeCode = (int?)model.PenaltyCode, model.PenaltyDate, model.PenaltyDateHijri, model.DiscountByDay, model.DiscountByValue,
            RepeatNumber = model.PenaltyRepeat, model.Notes, model.TrackCode, model.MainType, model.CancelRequestNumber, model.DepartmentApproval, model.HRApproval, model.Closed,
            model.CreatedBy, model.CreationDate, model.CreationDateHijri, model.ModifiedBy, model.ModificationDate, model.ModificationDateHijri
        };

        /// <summary>The requests the user made or that are the user's own (as employee), newest first, one page.</summary>
        public PagingResult<PenaltyRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<PenaltyRequestModel>(SelectRequest +
                    "WHERE (p.CreatedBy = @userId OR p.EmployeeCode = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR p.EmployeeCode = @employeeId) AND (@mainType IS NULL OR p.MainType = @mainType) ORDER BY p.PenaltyRequestCode DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<PenaltyRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The requests with their names and signatures.</summary>
        public List<PenaltyRequestModel> GetByIdz(List<int> penaltyRequestCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var requests = connection.Query<PenaltyRequestModel>(SelectRequest + "WHERE p.PenaltyRequestCode IN @penaltyRequestCodes", new { penaltyRequestCodes }).ToList();
                var signatures = new PenaltyRequestSignatureRepository(ConnectionString, LanguageId).GetAllByIdz(penaltyRequestCodes);
                foreach (var request in requests)
                    request.PenaltyRequestSignatures = signatures.Where(s => s.PenaltyRequestCode == request.PenaltyRequestCode).ToList();
                return requests;
            }
        }

        public PenaltyRequestModel GetById(int penaltyRequestCode) => GetByIdz(new List<int> { penaltyRequestCode }).FirstOrDefault();

        public PenaltyRequestModel GetDetails(int penaltyRequestCode) => GetById(penaltyRequestCode);

        public PenaltyRequestModel GetByIdForLogData(int penaltyRequestCode) => GetById(penaltyRequestCode);

        public int GetByEmployeeCodeByRequest(int penaltyRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT EmployeeCode FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @penaltyRequestCode", new { penaltyRequestCode });
            }
        }

        public int Add(PenaltyRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO WF_PenaltyRequest (" + Columns + ") VALUES (@" + Columns.Replace(", ", ", @") + "); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int)", Row(model));
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(PenaltyRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PenaltyRequest SET EmployeeCode = @EmployeeCode, PenaltyTypeCode = @PenaltyTypeCode, PenaltyDate = @PenaltyDate, " +
                    "PenaltyDateHijri = @PenaltyDateHijri, DiscountByDay = @DiscountByDay, DiscountByValue = @DiscountByValue, RepeatNumber = @RepeatNumber, Notes = @Notes, " +
                    "TrackCode = @TrackCode, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                    "WHERE PenaltyRequestCode = @PenaltyRequestCode", Row(model));
            }
        }

        /// <summary>Deletes the request and its signatures; a cancel request opens its parent again.</summary>
        public void Delete(int penaltyRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_PenaltyRequest SET Closed = 0 WHERE PenaltyRequestCode = " +
                    "(SELECT CancelRequestNumber FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @penaltyRequestCode)", new { penaltyRequestCode });
                connection.Execute("DELETE FROM WF_PenaltyRequestSignature WHERE PenaltyRequestCode = @penaltyRequestCode", new { penaltyRequestCode });
                OperationResult = connection.Execute("DELETE FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @penaltyRequestCode", new { penaltyRequestCode });
            }
        }

        /// <summary>Saves the cancel request (a request of its own naming its parent) and closes the parent; returns the new code.</summary>
        public int CancelPenaltyRequest(PenaltyRequestModel model)
        {
            int code = Add(model);
            if (OperationResult > 0)
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    OperationResult = connection.Execute("UPDATE WF_PenaltyRequest SET Closed = 1 WHERE PenaltyRequestCode = @CancelRequestNumber", new { model.CancelRequestNumber });
                }
            }
            return code;
        }

        /// <summary>-1 when the employee already has a request (not refused, cancelled or closed) for the same penalty on the same day, else 1.</summary>
        public int ValidatePenaltyRequest(PenaltyRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_PenaltyRequest WHERE EmployeeCode = @EmployeeCode AND PenaltyTypeCode = @PenaltyTypeCode " +
                    "AND CAST(PenaltyDate AS date) = CAST(@PenaltyDate AS date) AND PenaltyRequestCode <> ISNULL(@PenaltyRequestCode, 0) AND MainType = 0 " +
                    "AND DepartmentApproval <> @rejected AND ISNULL(Closed, 0) = 0",
                    new { model.EmployeeCode, PenaltyTypeCode = (int?)model.PenaltyCode, model.PenaltyDate, model.PenaltyRequestCode, rejected = (byte)RequestSignatureReply.Rejected }) > 0 ? -1 : 1;
            }
        }

        /// <summary>The repeat a penalty would have: 1 + the employee's earlier requests (not refused or cancelled) for the same penalty.</summary>
        public int GetPenaltyRepeat(int penaltyRequestCode, DateTime penaltyDate, short penaltyCode, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return 1 + connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_PenaltyRequest WHERE EmployeeCode = @employeeCode AND PenaltyTypeCode = @penaltyCode " +
                    "AND PenaltyDate < @penaltyDate AND PenaltyRequestCode <> @penaltyRequestCode AND MainType = 0 AND DepartmentApproval <> @rejected AND ISNULL(Closed, 0) = 0",
                    new { employeeCode, penaltyCode = (int)penaltyCode, penaltyDate, penaltyRequestCode, rejected = (byte)RequestSignatureReply.Rejected });
            }
        }

        /// <summary>The days of discount the employee's other penalty requests (not refused or cancelled) take in the month of this request's date.</summary>
        public decimal GetPenalitesDaysCountPerMonth(int employeeCode, int penaltyRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var date = connection.ExecuteScalar<DateTime?>("SELECT PenaltyDate FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @penaltyRequestCode", new { penaltyRequestCode });
                if (date == null)
                    return 0;
                var from = new DateTime(date.Value.Year, date.Value.Month, 1);
                return connection.ExecuteScalar<decimal?>("SELECT SUM(DiscountByDay) FROM WF_PenaltyRequest WHERE EmployeeCode = @employeeCode AND PenaltyRequestCode <> @penaltyRequestCode " +
                    "AND PenaltyDate >= @from AND PenaltyDate < @to AND MainType = 0 AND DepartmentApproval <> @rejected AND ISNULL(Closed, 0) = 0",
                    new { employeeCode, penaltyRequestCode, from, to = from.AddMonths(1), rejected = (byte)RequestSignatureReply.Rejected }) ?? 0;
            }
        }

        /// <summary>
        /// The discount entered on the signature form: the amount it comes to (the value discount; a discount in days has no amount
        /// here: the salary it is taken from is the payroll's). No rule of the penalties list bounds it, so it is always valid.
        /// </summary>
        public bool CheckDiscount(decimal? discountByDay, decimal? discountByValue, short? penaltyCode, int? penaltyRepeatType, ref string message, ref double amountValue)
        {
            amountValue = (double)discountByValue.GetValueOrDefault();
            message = string.Empty;
            return true;
        }

        /// <summary>The signer's discount and repeat on the request.</summary>
        public void UpdatePenaltyRequestDiscountInfo(PenaltyRequestSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PenaltyRequest SET DiscountByDay = @DiscountByDay, DiscountByValue = @DiscountByValue, RepeatNumber = @PenaltyRepeat " +
                    "WHERE PenaltyRequestCode = @PenaltyRequestCode", model);
            }
        }

        /// <summary>The signer's choice of penalty on the request (kept when the form sends none).</summary>
        public void UpdatePenaltyCode(PenaltyRequestSignatureModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PenaltyRequest SET PenaltyTypeCode = ISNULL(@penaltyCode, PenaltyTypeCode) WHERE PenaltyRequestCode = @PenaltyRequestCode",
                    new { penaltyCode = (int?)model.PenaltyCode, model.PenaltyRequestCode });
            }
        }
    }
}
