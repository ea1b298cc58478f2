using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The monthly effects requests (table WF_MonthlyEffectsRequest) and their effect types (table WF_MonthlyEffectType:
    /// MonthlyEffectTypeCode, CurrencyCode). Partial: the request screens add their members in their own file.
    /// </summary>
    public partial class MonthlyEffectsRequestRepository : BaseRepository, IDisposable
    {
        public MonthlyEffectsRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The currency of the monthly effect type (null when the type has none or no type is given).</summary>
        public int? GetMonthlyEffectsRequestCurrency(int? monthlyEffectTypeCode)
        {
            if (monthlyEffectTypeCode == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT CurrencyCode FROM WF_MonthlyEffectType WHERE MonthlyEffectTypeCode = @monthlyEffectTypeCode", new { monthlyEffectTypeCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
