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
        /// <summary>The salary bands (table Basis); with onlySystemEffect, only those that enter the salary calculations.</summary>
        public List<BasisModel> GetSalaryBasis(bool onlySystemEffect)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<BasisModel>(
                    "SELECT BandCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName, ISNULL(SystemEffect, 0) AS SystemEffect " +
                    "FROM Basis WHERE @onlySystemEffect = 0 OR ISNULL(SystemEffect, 0) = 1 ORDER BY BandCode", new { onlySystemEffect }).ToList();
            }
        }
    }
}
