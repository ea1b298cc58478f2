using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The authorities a transaction is addressed to (table AC_TransactionAuthority) with Dapper. Partial: each
    /// screen's members may live in a file of their own.
    /// </summary>
    public partial class TransactionAuthorityRepository : BaseRepository
    {
        public TransactionAuthorityRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// Records that the user received the transaction's items (its image) for the user's authorities that had not
        /// received them yet.
        /// </summary>
        public void ReceivingTransactionAuthorityImage(long transactionCode, DateTime receivingDate, int userCode, List<int> authorityCodes)
        {
            if (authorityCodes == null || authorityCodes.Count == 0) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE AC_TransactionAuthority SET IsReceived = 1, ReceivingDate = @receivingDate, ReceivedBy = @userCode " +
                    "WHERE TransactionCode = @transactionCode AND AuthorityCode IN @authorityCodes AND ISNULL(IsReceived, 0) = 0",
                    new { transactionCode, receivingDate, userCode, authorityCodes });
            }
        }
    }
}
