using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The groups of users (table SecurityGroup), read with Dapper. The class is partial: an area that needs
    /// more of it adds its own part.
    /// </summary>
    public partial class SecurityGroupRepository : BaseRepository, IDisposable
    {
        public SecurityGroupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select => "SELECT g.SecurityGroupCode, g.Name, g.Arabic_Name, " + (LanguageId == Languages.Arabic ? "g.Arabic_Name" : "g.Name") +
            " AS DisplayName, g.SecurityLevel, g.GeneralType, g.IsDefault, g.IsEditable FROM SecurityGroup g ";

        public List<SecurityGroupModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityGroupModel>(Select + "ORDER BY g.SecurityGroupCode").ToList();
            }
        }

        /// <summary>The groups at or below the rank of the user's own group.</summary>
        public List<SecurityGroupModel> GetAll(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityGroupModel>(Select +
                    "WHERE g.SecurityLevel <= (SELECT ug.SecurityLevel FROM SecurityUser u INNER JOIN SecurityGroup ug ON ug.SecurityGroupCode = u.SecurityGroupCode " +
                    "WHERE u.SecurityUserCode = @securityUserCode) ORDER BY g.SecurityGroupCode", new { securityUserCode }).ToList();
            }
        }

        public SecurityGroupModel GetById(int securityGroupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SecurityGroupModel>(Select + "WHERE g.SecurityGroupCode = @securityGroupCode", new { securityGroupCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
