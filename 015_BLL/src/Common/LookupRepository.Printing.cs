using System.Data.SqlClient;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public LookupRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }

        public GeneralTypeModel GetGeneralTypeById(byte generalTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<GeneralTypeModel>(
                    "SELECT GeneralTypeCode, Name, Arabic_Name FROM GeneralType WHERE GeneralTypeCode = @generalTypeCode", new { generalTypeCode });
            }
        }

        public LevelModel GetLevelById(byte levelCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LevelModel>("SELECT LevelCode, Name, Arabic_Name FROM Level WHERE LevelCode = @levelCode", new { levelCode });
            }
        }
    }
}
