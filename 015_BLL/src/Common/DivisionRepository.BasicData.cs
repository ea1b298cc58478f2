using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.Common
{
    public partial class DivisionRepository
    {
        /// <summary>Every project (table Project), its name in the repository's language, for a drop-down list.</summary>
        public List<LookupModel> GetAllProjects()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT ProjectCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName FROM Project ORDER BY LookupName").ToList();
            }
        }
    }
}
