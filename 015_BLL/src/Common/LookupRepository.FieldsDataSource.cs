using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The data sources a field's drop-down can be filled from (table FieldsDataSource), named in the language.</summary>
        public List<FieldsDataSourceModel> GetFieldsDataSource()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<FieldsDataSourceModel>(
                    "SELECT FieldsDataSourceCode, CASE WHEN @Arabic = 1 THEN Arabic_Name ELSE Name END AS Name FROM FieldsDataSource ORDER BY FieldsDataSourceCode",
                    new { Arabic = LanguageId == Languages.Arabic }).ToList();
            }
        }
    }
}
