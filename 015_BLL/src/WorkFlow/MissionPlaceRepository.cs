using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The mission places (table WF_MissionPlace) and the levels each is open to (WF_MissionPlaceLevel). Partial.</summary>
    public partial class MissionPlaceRepository : BaseRepository
    {
        public MissionPlaceRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The mission places open to the level of employee <paramref name="employeeCode"/>.</summary>
        public List<MissionPlaceModel> GetMissionPlaceByLevel(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MissionPlaceModel>(
                    "SELECT DISTINCT m.MissionPlaceCode, m.Name, m.Arabic_Name FROM WF_MissionPlace m " +
                    "INNER JOIN WF_MissionPlaceLevel l ON l.MissionPlaceCode = m.MissionPlaceCode " +
                    "INNER JOIN Employee e ON e.LevelCode = l.LevelCode WHERE e.EmployeeCode = @employeeCode ORDER BY m.MissionPlaceCode",
                    new { employeeCode }).ToList();
            }
        }
    }
}
