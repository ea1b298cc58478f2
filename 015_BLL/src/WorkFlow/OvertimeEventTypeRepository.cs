using System;
using System.Data.SqlClient;
using Dapper;
using BLL.Base;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>The kinds of overtime event (table OvertimeEventType). Partial: an area adds its own members in its own file.</summary>
    public partial class OvertimeEventTypeRepository : BaseRepository, IDisposable
    {
        public OvertimeEventTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The event type's name in the screen's language.</summary>
        public string GetOvertimeEventTypeName(int overtimeEventTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>("SELECT " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " FROM OvertimeEventType WHERE OvertimeEventTypeCode = @overtimeEventTypeCode",
                    new { overtimeEventTypeCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
