using System;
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
    /// The company's locations (table Location), read with Dapper. The class is partial: an area that needs
    /// more of it adds its own part.
    /// </summary>
    public partial class LocationRepository : BaseRepository, IDisposable
    {
        public LocationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The code of the main location, 0 when none is marked main.</summary>
        public byte GetMainLocation()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return (byte)(connection.QueryFirstOrDefault<int?>("SELECT TOP 1 LocationCode FROM Location WHERE IsMain = 1 ORDER BY LocationCode") ?? 0);
            }
        }

        /// <summary>Every location, its code written before both its names.</summary>
        public List<LocationModel> GetLocationsWithCodes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LocationModel>("SELECT LocationCode, CAST(LocationCode AS nvarchar(20)) + ' - ' + Name AS Name, " +
                    "CAST(LocationCode AS nvarchar(20)) + ' - ' + Arabic_Name AS Arabic_Name FROM Location ORDER BY LocationCode").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
