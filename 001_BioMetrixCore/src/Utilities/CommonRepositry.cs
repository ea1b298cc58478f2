/*
 * Reads the latest closing period from a Closing table with Dapper. Each call opens its own SQL
 * Server connection from the string given at construction. The year returned by one query can be
 * passed to the other.
 */
using BioMetrixCore.Info;
using Dapper;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BioMetrixCore.Utilities
{
    public class CommonRepositry
    {
        private readonly string _destinationConnectionString;

        public CommonRepositry(string destinationConnectionString)
        {
            _destinationConnectionString = destinationConnectionString;
        }
        public string GetClosingYearForAttendance()
        {
            string result;
            using (IDbConnection conn = new SqlConnection(_destinationConnectionString))
            {
             
                // Max over an empty table gives a single NULL row, so the result is null.
                result = conn.Query<string>($"select max(PYear) from  Closing  ").FirstOrDefault();
            }
            return result;
        }

        public string GetClosingMonthForAttendance(int year)
        {
            string result;
            using (IDbConnection conn = new SqlConnection(_destinationConnectionString))
            {
                // The year is sent as a Dapper parameter. A year with no rows also returns null.
                result = conn.Query<string>("select max(period) from  Closing  where PYear = @year", new { year }).FirstOrDefault();
            }
            return result;
        }
    }
}
