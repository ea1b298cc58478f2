using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>The time permission types' settings (table TimePermissionsType).</summary>
    public partial class PermissionsTypeConfigRepository : BaseRepository, IDisposable
    {
        public PermissionsTypeConfigRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The permission types the vacation request screen offers (IsShowInVacationsReq).</summary>
        public List<TimePermissionsTypeModel> GetPermissionsTypesIsShowInVacationsReq()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TimePermissionsTypeModel>("SELECT TimePermissionTypeCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName FROM TimePermissionsType WHERE IsShowInVacationsReq = 1 ORDER BY TimePermissionTypeCode").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
