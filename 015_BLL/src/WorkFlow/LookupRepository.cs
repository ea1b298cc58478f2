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
    /// <summary>
    /// The lookup lists of the requests (vacation types, time permission types), read with Dapper. The class is
    /// partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class LookupRepository : BaseRepository, IDisposable
    {
        public LookupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string DisplayName => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        public List<VacationTypeModel> GetAllVacationTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationTypeModel>("SELECT VacationCode, Name, Arabic_Name, " + DisplayName + " AS DisplayName FROM VacationType ORDER BY VacationCode").ToList();
            }
        }

        public List<TimePermissionsTypeModel> GetTimePermissionsType()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TimePermissionsTypeModel>("SELECT TimePermissionTypeCode, Name, Arabic_Name, " + DisplayName +
                    " AS DisplayName FROM TimePermissionsType ORDER BY TimePermissionTypeCode").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
