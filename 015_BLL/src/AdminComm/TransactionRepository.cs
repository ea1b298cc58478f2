using System;
using BLL.Base;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The administrative communications' transactions. Partial: an area adds its own members in its own file.</summary>
    public partial class TransactionRepository : BaseRepository, IDisposable
    {
        public TransactionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Deletes every transaction with its replies, decisions and employee transactions; OperationResult is the rows deleted.</summary>
        public void DeleteAllTransactions()
        {
            OperationResult = TableCleaner.DeleteAll(ConnectionString, new[] { "AC_TransactionEnquiryReply", "AC_TransactionEnquiry", "AC_TransactionNotes", "AC_TransactionAuthority", "AC_Decision", "AC_EmpTransaction", "AC_Transaction" });
        }

        public void Dispose()
        {
        }
    }
}
