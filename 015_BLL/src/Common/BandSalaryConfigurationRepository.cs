using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// Which salary bands (the Basis table on SQL Server) enter the system's salary calculations; Dapper.
    /// </summary>
    public class BandSalaryConfigurationRepository : BaseRepository
    {
        public BandSalaryConfigurationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The bands, all of them or (with <paramref name="systemEffect"/> 1 or 0) those that do or do not
        /// enter the calculations.
        /// </summary>
        public List<BasisModel> GetAll(int? systemEffect)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<BasisModel>(
                    "SELECT BandCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName, " +
                    "ISNULL(SystemEffect, 0) AS SystemEffect FROM Basis WHERE @systemEffect IS NULL OR ISNULL(SystemEffect, 0) = @systemEffect " +
                    "ORDER BY BandCode", new { systemEffect }).ToList();
            }
        }

        /// <summary>
        /// Saves each band's SystemEffect; true when every band was found.
        /// </summary>
        public bool Edit(List<BasisModel> bands)
        {
            if (bands == null || bands.Count == 0) return false;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute("UPDATE Basis SET SystemEffect = @SystemEffect WHERE BandCode = @BandCode", bands, transaction);
                    transaction.Commit();
                }
            }
            return OperationResult == bands.Count;
        }
    }
}
