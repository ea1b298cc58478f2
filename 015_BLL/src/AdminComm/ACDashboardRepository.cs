using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The administrative communications dashboard.</summary>
    public partial class ACDashboardRepository : BaseRepository
    {
        public ACDashboardRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The incoming and outgoing transactions still open at the given authorities.</summary>
        public List<TransactionModel> GetActiveInOutTransactions(List<int> authorityIds)
        {
            if (authorityIds == null || authorityIds.Count == 0)
                return new List<TransactionModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionModel>(
                    "SELECT TransactionCode, TransactionNo, Subject, AuthorityCode, TransactionStatusCode, TransactionDate, TransactionDateHijri FROM AC_Transaction WHERE AuthorityCode IN @AuthorityIds AND TransactionStatusCode <> @Closed",
                    new { AuthorityIds = authorityIds, Closed = ClosedStatus }).ToList();
            }
        }
    }
}
