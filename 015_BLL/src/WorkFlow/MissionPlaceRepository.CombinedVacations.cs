using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class MissionPlaceRepository
    {
        public List<MissionPlaceModel> GetMissionPlaces()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MissionPlaceModel>("SELECT MissionPlaceCode, Name, Arabic_Name FROM WF_MissionPlace ORDER BY MissionPlaceCode").ToList();
            }
        }
    }
}
