using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The transaction made from an employee's transaction (EmpTransactionFeatureController).</summary>
    public partial class TransactionRepository
    {
        /// <summary>The next serial of the location's internal transactions of the year.</summary>
        public long? GetNextTransactionSerial(int? locationCode, byte transactionYear) => GetNextTransactionSerial(locationCode, transactionYear, false);

        /// <summary>
        /// Adds the transaction with its steps. A published one is sent to its authorities; one checked for closure waits at the
        /// authorities its steps send it to (the location's AC). Returns its code (OperationResult 1 when added).
        /// </summary>
        public int Add(TransactionModel model)
        {
            if (model.TransactionSerial.HasValue && string.IsNullOrEmpty(model.TransactionNo))
                model.TransactionNo = (string.IsNullOrEmpty(model.AuthoritySerial) ? "" : model.AuthoritySerial + "/") + model.TransactionSerial + "/" + model.TransactionYear;
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO AC_Transaction (TransactionNo, TransactionSerial, TransactionYear, AuthoritySerial, Subject, Body, AuthorityCode, TransactionStatusCode, TransactionDate, " +
                    "TransactionDateHijri, IsExternal, LocationCode, PriorityDegreeCode, CreatedBy, CreationDate, CreationDateHijri, EmpTransactionCode) VALUES (@TransactionNo, @TransactionSerial, " +
                    "@TransactionYear, @AuthoritySerial, @Subject, @Body, @AuthorityCode, @TransactionStatusCode, @TransactionDate, @TransactionDateHijri, @IsExternal, @LocationCode, " +
                    "@PriorityDegreeCode, @CreatedBy, @CreationDate, @CreationDateHijri, @EmpTransactionCode); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                model.TransactionCode = code;
                var authorities = model.TransactionStatusCode == (int)TransactionStatus.ClosedAndPublished
                    ? model.TransactionAuthorities
                    : model.TransactionHistories.Where(h => h.AuthorityExportCode.HasValue).Select(h => h.AuthorityExportCode.Value).Distinct()
                        .Select(a => new TransactionAuthorityModel { AuthorityCode = a }).ToList();
                foreach (var authority in authorities)
                {
                    connection.Execute("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, ActionTypeCode, SendingDate, NeedReply) VALUES (@code, @AuthorityCode, @ActionTypeCode, @sendingDate, @NeedReply)",
                        new { code, authority.AuthorityCode, authority.ActionTypeCode, sendingDate = model.CreationDate, authority.NeedReply });
                }
                foreach (var history in model.TransactionHistories)
                {
                    history.TransactionCode = code;
                    connection.Execute(HistoryInsert, history);
                }
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }
    }
}
