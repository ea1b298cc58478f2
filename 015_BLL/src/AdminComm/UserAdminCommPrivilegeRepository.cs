using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>A user's privileges on the administrative communications, read with Dapper.</summary>
    public partial class UserAdminCommPrivilegeRepository : BaseRepository
    {
        public UserAdminCommPrivilegeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The levels the user may act on (table AC_SecurityUserLevel joined to AC_Level).</summary>
        public List<SecurityUserLevelModel> GetUserTypeLevels(int userCode)
        {
            var nameColumn = LanguageId == Languages.Arabic ? "l.Arabic_Name" : "l.Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserLevelModel>("SELECT l.LevelCode, l.Name, l.Arabic_Name, " + nameColumn + " AS DisplayName FROM AC_SecurityUserLevel u " +
                    "INNER JOIN AC_Level l ON l.LevelCode = u.LevelCode WHERE u.SecurityUserCode = @userCode ORDER BY l.LevelCode", new { userCode }).ToList();
            }
        }
    }
}
