using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class TrackRepository
    {
        /// <summary>The tracks of a request type, those for requests over the position's budget or the others.</summary>
        public List<TrackModel> GetTracksByRequestType(int requestTypeId, bool isOverloadBudget)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TrackModel>(
                    "SELECT TrackId, " + (LanguageId == Models.Base.Languages.Arabic ? "TrackName" : "TrackNameEn") + " AS TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault " +
                    "FROM WF_Track WHERE RequestTypeId = @requestTypeId AND ISNULL(IsOverloadBudget, 0) = @isOverloadBudget", new { requestTypeId, isOverloadBudget }).ToList();
        }
    }
}
