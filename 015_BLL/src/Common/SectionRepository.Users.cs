using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    public partial class SectionRepository
    {
        /// <summary>The active users that are given the section (table SecurityUserSection).</summary>
        public List<SecurityUserModel> GetSectionUsersByCode(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>("SELECT u.SecurityUserCode, u.UserName, u.Name, u.Arabic_Name, u.Email, u.EmployeeCode, u.LocationCode, u.IsActive " +
                    "FROM SecurityUser u INNER JOIN SecurityUserSection s ON s.SecurityUserCode = u.SecurityUserCode " +
                    "WHERE s.SectionCode = @sectionCode AND u.IsActive = 1 ORDER BY u.UserName", new { sectionCode }).ToList();
            }
        }
    }
}
