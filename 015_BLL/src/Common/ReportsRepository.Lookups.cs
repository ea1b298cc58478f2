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
                    "FROM INFORMATION_SCHEMA.COLUMNS c WHERE c.COLUMN_NAME = 'Name' AND EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS a " +
                    "WHERE a.TABLE_SCHEMA = c.TABLE_SCHEMA AND a.TABLE_NAME = c.TABLE_NAME AND a.COLUMN_NAME = 'Arabic_Name') ORDER BY c.TABLE_NAME").ToList();
            }
        }
    }
}
