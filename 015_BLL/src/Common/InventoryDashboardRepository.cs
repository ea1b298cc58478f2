using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.ERP.INV;

namespace BLL.Common
{
    /// <summary>
    /// The inventory dashboard: the store transactions (Inv.StoreTransactionMaster) of a date range counted by transaction type
    /// (Inv.TransactionType), and the transactions of one type. A missing date leaves that end of the range open.
    /// </summary>
    public partial class InventoryDashboardRepository : BaseRepository
    {
        private const string Range = "(@FromDate IS NULL OR m.TransactionDate >= @FromDate) AND (@ToDate IS NULL OR m.TransactionDate < DATEADD(DAY, 1, @ToDate)) ";

        public InventoryDashboardRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Name(string alias) => alias + (LanguageId == Languages.Arabic ? ".Arabic_Name" : ".Name");

        public List<ActivityStoreSearchModel> GetStoreTransaction(DashboardModelSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<ActivityStoreSearchModel>("SELECT t.TransactionTypeCode, " + Name("t") + " AS TransactionTypeName, COUNT(*) AS TransactionsCount " +
                    "FROM Inv.StoreTransactionMaster m INNER JOIN Inv.TransactionType t ON t.TransactionTypeCode = m.TransactionTypeCode WHERE " + Range +
                    "GROUP BY t.TransactionTypeCode, " + Name("t") + " ORDER BY t.TransactionTypeCode", new { search.FromDate, search.ToDate }).ToList();
        }

        /// <summary>The transactions of the range of the type search.RequestTypeId (of every type when it is null), latest first.</summary>
        public List<StoreTransactionMasterModel> GetStoreTransactionDitalis(DashboardModelSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<StoreTransactionMasterModel>("SELECT m.StoreTransactionMasterCode, m.TransactionDate, m.TransactionTypeCode, m.TransactionStoreCode, " +
                    Name("t") + " AS TransactionTypeName, " + Name("s") + " AS StoreName FROM Inv.StoreTransactionMaster m " +
                    "INNER JOIN Inv.TransactionType t ON t.TransactionTypeCode = m.TransactionTypeCode LEFT JOIN Inv.Store s ON s.StoreCode = m.TransactionStoreCode WHERE " + Range +
                    "AND (@RequestTypeId IS NULL OR m.TransactionTypeCode = @RequestTypeId) ORDER BY m.TransactionDate DESC, m.StoreTransactionMasterCode DESC",
                    new { search.FromDate, search.ToDate, search.RequestTypeId }).ToList();
        }
    }
}
