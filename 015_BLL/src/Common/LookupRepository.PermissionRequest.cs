using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The time permission types by the code the request screens name them with; with haveDifferentTrack only those with a track of their own.</summary>
        public List<TimePermissionsTypeModel> GetPermissionTypes(bool haveDifferentTrack)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TimePermissionsTypeModel>("SELECT TimePermissionTypeCode, TimePermissionTypeCode AS TimePermissionCode, Name, Arabic_Name FROM TimePermissionsType " +
                    "WHERE (@haveDifferentTrack = 0 OR HaveDifferentTrack = 1) ORDER BY TimePermissionTypeCode", new { haveDifferentTrack }).ToList();
        }
    }
}
