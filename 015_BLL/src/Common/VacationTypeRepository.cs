using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>The vacation types (table VacationType), read with Dapper.</summary>
    public partial class VacationTypeRepository : BaseRepository, IDisposable
    {
        public VacationTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The first vacation type that counts against the kind (VacationCollectCode); an empty one when none does.</summary>
        public VacationTypeModel GetByVacationCollectCode(VacationTypeEnum vacationCollectCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<VacationTypeModel>("SELECT TOP 1 VacationCode, Name, Arabic_Name, " +
                    (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName, VacationCollectCode, MYColor FROM VacationType " +
                    "WHERE VacationCollectCode = @code ORDER BY VacationCode", new { code = (int)vacationCollectCode }) ?? new VacationTypeModel();
            }
        }

        public void Dispose()
        {
        }
    }
}
