using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The currencies with their rate to the local currency (1 when none is given).</summary>
        public List<CurrencyRateModel> GetCurriencesRates()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CurrencyRateModel>(
                    "SELECT c.CurrencyCode, ISNULL(r.Rate, 1) AS Rate, c.Name, c.Arabic_Name, c." + NameColumn + " AS DisplayName FROM Currency c " +
                    "LEFT JOIN CurrencyRate r ON r.CurrencyCode = c.CurrencyCode ORDER BY c.CurrencyCode").ToList();
            }
        }
    }
}
