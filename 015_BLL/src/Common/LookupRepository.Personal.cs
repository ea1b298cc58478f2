using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The kinds of required documents (RequiredDocumentType), the code as LookupCode.</summary>
        public List<RequiredDocumentTypeModel> GetRequiredDocumentType()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RequiredDocumentTypeModel>("SELECT RequiredDocumentTypeCode AS LookupCode, Name, Arabic_Name, " + NameColumn +
                    " AS DisplayName FROM RequiredDocumentType ORDER BY RequiredDocumentTypeCode").ToList();
            }
        }
    }
}
