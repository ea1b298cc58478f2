using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.Common
{
    /// <summary>
    /// The lookup tables a report filter may take its values from: the tables of the database that hold both a
    /// Name and an Arabic_Name column.
    /// </summary>
    public partial class ReportsRepository
    {
        public List<LookupModel> GetAllLookupTable()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>(
                    "SELECT ROW_NUMBER() OVER (ORDER BY c.TABLE_NAME) AS LookupCode, c.TABLE_NAME AS LookUpCodeStr, c.TABLE_NAME AS LookupName, c.TABLE_NAME AS LookupNameAr " +
                    "FROM INFORMATION_SCHEMA.COLUMNS c WHERE c.COLUMN_NAME IN ('Name', 'Arabic_Name') GROUP BY c.TABLE_SCHEMA, c.TABLE_NAME " +
                    "HAVING COUNT(DISTINCT c.COLUMN_NAME) = 2 ORDER BY c.TABLE_NAME").ToList();
            }
        }
    }
}
