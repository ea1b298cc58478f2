using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>The enquiries on transactions (table AC_TransactionEnquiry; AC_Transaction, Authority).</summary>
    public partial class TransactionRepository
    {
        private string EnquirySelect =>
            "SELECT e.TransactionEnquiryId, e.TransactionCode, t.TransactionSerial, t.Subject, e.AuthorityCode, " +
            (LanguageId == Languages.Arabic ? "a.Arabic_Name" : "a.Name") + " AS AuthorityName, e.EnquiryContent, e.Status, e.AuthorityUserCode, e.ReplyContent, " +
            "e.PenaltyDepartmentCode, e.CreatedBy, e.CreationDate, e.ModifiedBy, e.ModificationDate, e.ModificationDateHijri " +
            "FROM AC_TransactionEnquiry e INNER JOIN AC_Transaction t ON t.TransactionCode = e.TransactionCode LEFT JOIN Authority a ON a.AuthorityCode = e.AuthorityCode ";

        public TransactionEnquiryModel GetTransEnquiryById(long transactionEnquiryId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TransactionEnquiryModel>(EnquirySelect + "WHERE e.TransactionEnquiryId = @transactionEnquiryId", new { transactionEnquiryId });
            }
        }

        /// <summary>The transaction's code and serial.</summary>
        public TransactionModel GetById(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<TransactionModel>(
                    "SELECT TransactionCode, TransactionNo, TransactionSerial, Subject, AuthorityCode, TransactionStatusCode, TransactionDate, IsExternal, LocationCode FROM AC_Transaction WHERE TransactionCode = @transactionCode",
                    new { transactionCode });
                if (model != null)
                    model.AuthorityRelease = new AuthorityRepository(ConnectionString, LanguageId).GetById(model.AuthorityCode) ?? new AuthorityModel();
                return model;
            }
        }

        /// <summary>The transaction as its mail shows it: number, issuing authority, date, priority, kind, subject and body.</summary>
        public TransactionModel GetTransactionMinDetail(int transactionCode)
        {
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TransactionModel>(
                    "SELECT t.TransactionCode, t.TransactionNo, t.TransactionNo AS TransactionEncode, t.TransactionSerial, t.Subject, t.Body, t.AuthorityCode, a." + name + " AS AuthorityName, " +
                    "t.TransactionDate, t.IsExternal, p." + name + " AS PriorityDegreeName FROM AC_Transaction t LEFT JOIN Authority a ON a.AuthorityCode = t.AuthorityCode " +
                    "LEFT JOIN AC_PriorityDegree p ON p.PriorityDegreeCode = t.PriorityDegreeCode WHERE t.TransactionCode = @transactionCode", new { transactionCode });
            }
        }

        /// <summary>
        /// The enquiries waiting for the user: those put to his authorities (of the location, filtered by serial and subject), those he is
        /// asked to answer (AC_TransactionEnquiryReply.UserCode) and, for the AC authority, those sent on to the CEO's user.
        /// </summary>
        public PagingResult<TransactionEnquiryModel> GetSerchTransEnquiryForReply(TransactionSearch search, int ceoUserCode, int userCode, PagingRequest paging)
        {
            var ids = (search?.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(a => a.HasValue).Select(a => a.Value).DefaultIfEmpty(-1).ToList();
            string query = EnquirySelect + "WHERE (e.AuthorityCode IN @ids OR EXISTS (SELECT 1 FROM AC_TransactionEnquiryReply r WHERE r.TransactionEnquiryId = e.TransactionEnquiryId AND r.UserCode = @userCode) " +
                "OR (@isAc = 1 AND e.Status = @toCeo AND EXISTS (SELECT 1 FROM AC_TransactionEnquiryReply r WHERE r.TransactionEnquiryId = e.TransactionEnquiryId AND r.UserCode = @ceoUserCode))) " +
                "AND (@locationCode IS NULL OR t.LocationCode = @locationCode) AND (@serial IS NULL OR t.TransactionSerial = @serial) AND (@subject IS NULL OR t.Subject LIKE '%' + @subject + '%')";
            return AdminCommPaging.Page<TransactionEnquiryModel>(ConnectionString, query, "CreationDate DESC", new
            {
                ids,
                userCode,
                ceoUserCode,
                isAc = search?.IsAcAuthority ?? false,
                toCeo = 2,
                locationCode = search?.LocationCode,
                serial = search?.SrchTransactionSerial,
                subject = string.IsNullOrWhiteSpace(search?.SrchSubject) ? null : search.SrchSubject
            }, paging);
        }

        /// <summary>The enquiries put on the transaction.</summary>
        public PagingResult<TransactionEnquiryModel> GetAllTransEnquiryForReply(int? transactionCode, PagingRequest paging) =>
            AdminCommPaging.Page<TransactionEnquiryModel>(ConnectionString, EnquirySelect + "WHERE e.TransactionCode = @transactionCode", "CreationDate DESC", new { transactionCode }, paging);

        /// <summary>Saves the enquiry's answer and status.</summary>
        public void SaveTransactionEnquiry(TransactionEnquiryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (!model.TransactionEnquiryId.HasValue)
                {
                    OperationResult = connection.Execute(
                        "INSERT INTO AC_TransactionEnquiry (TransactionCode, AuthorityCode, EnquiryContent, Status, PenaltyDepartmentCode, CreatedBy, CreationDate, CreationDateHijri) " +
                        "VALUES (@TransactionCode, @AuthorityCode, @EnquiryContent, @Status, @PenaltyDepartmentCode, @CreatedBy, @CreationDate, @CreationDateHijri)", model);
                    return;
                }
                OperationResult = connection.Execute(
                    "UPDATE AC_TransactionEnquiry SET Status = @Status, AuthorityUserCode = @AuthorityUserCode, ReplyContent = @ReplyContent, PenaltyDepartmentCode = @PenaltyDepartmentCode, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE TransactionEnquiryId = @TransactionEnquiryId", model);
            }
        }
    }

    /// <summary>The further answers on an enquiry (table AC_TransactionEnquiryReply).</summary>
    public partial class TransEnquiryReplyRepository : BaseRepository, IDisposable
    {
        private const string Select = "SELECT TransactionEnquiryReplyId, TransactionEnquiryId, UserCode, ReplyContent, CreatedBy, CreationDate, CreationDateHijri, ModifiedBy, ModificationDate, ModificationDateHijri FROM AC_TransactionEnquiryReply ";

        public TransEnquiryReplyRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public SecurityUserModel GetSecurityUser(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SecurityUserModel>("SELECT SecurityUserCode, UserName, Name, Arabic_Name, Email, EmployeeCode, LocationCode FROM SecurityUser WHERE SecurityUserCode = @securityUserCode",
                    new { securityUserCode }) ?? new SecurityUserModel();
            }
        }

        /// <summary>The answers on the enquiry in the order they were asked for.</summary>
        public List<TransactionEnquiryReplyModel> GetByEnquiryId(int transactionEnquiryId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionEnquiryReplyModel>(Select + "WHERE TransactionEnquiryId = @transactionEnquiryId ORDER BY TransactionEnquiryReplyId", new { transactionEnquiryId }).ToList();
            }
        }

        /// <summary>The user's latest answer on the enquiry.</summary>
        public TransactionEnquiryReplyModel GetByUserCode(int userCode, int transactionEnquiryId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TransactionEnquiryReplyModel>(Select + "WHERE UserCode = @userCode AND TransactionEnquiryId = @transactionEnquiryId ORDER BY TransactionEnquiryReplyId DESC",
                    new { userCode, transactionEnquiryId }) ?? new TransactionEnquiryReplyModel { TransactionEnquiryId = transactionEnquiryId, UserCode = userCode };
            }
        }

        /// <summary>Asks the model's user to answer (ReplyContent null) or records an answer; OperationResult is the new row's id.</summary>
        public void Add(TransactionEnquiryReplyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.ExecuteScalar<int>(
                    "INSERT INTO AC_TransactionEnquiryReply (TransactionEnquiryId, UserCode, ReplyContent, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@TransactionEnquiryId, @UserCode, @ReplyContent, @CreatedBy, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                model.TransactionEnquiryReplyId = OperationResult;
            }
        }

        /// <summary>Saves the answer written; a user never asked before is added.</summary>
        public void Edit(TransactionEnquiryReplyModel model)
        {
            if (model.TransactionEnquiryReplyId == 0)
            {
                model.CreatedBy = model.ModifiedBy;
                model.CreationDate = model.ModificationDate ?? DateTime.Now;
                model.CreationDateHijri = model.ModificationDateHijri;
                Add(model);
                return;
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE AC_TransactionEnquiryReply SET ReplyContent = @ReplyContent, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                    "WHERE TransactionEnquiryReplyId = @TransactionEnquiryReplyId", model);
            }
        }

        public void Dispose()
        {
        }
    }
}
