using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.Common
{
    /// <summary>The penalties of the penalties list (table PenaltiesList) a penalty request picks from.</summary>
    public class PenaltiesListRepository : BaseRepository
    {
        public PenaltiesListRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<PenaltiesListModel> GetPenalitiesRequest()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PenaltiesListModel>("SELECT PenaltyCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName FROM PenaltiesList ORDER BY PenaltyCode").ToList();
            }
        }
    }
}
